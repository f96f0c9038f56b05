using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Providers
{
    /// <summary>
    /// The cube, subcube, hierarchy and level whose members a member slider or a slicer queries, and
    /// the MDX of a slicer's search condition on them.
    /// </summary>
    public class QueryProvider
    {
        /// <summary>
        /// The condition of each comparison: {0} is the member's property value, {1} and {2} the
        /// texts, {3} the length of the first text.
        /// </summary>
        private static readonly Dictionary<LabelFilterTypes, string> Conditions = new Dictionary<LabelFilterTypes, string>
        {
            { LabelFilterTypes.Equal, "({0} = {1})" },
            { LabelFilterTypes.NotEqual, "({0} <> {1})" },
            { LabelFilterTypes.Less, "({0} < {1})" },
            { LabelFilterTypes.LessOrEqual, "({0} <= {1})" },
            { LabelFilterTypes.Greater, "({0} > {1})" },
            { LabelFilterTypes.GreaterOrEqual, "({0} >= {1})" },
            { LabelFilterTypes.BeginWith, "(Left({0}, {3}) = {1})" },
            { LabelFilterTypes.NotBeginWith, "(Left({0}, {3}) <> {1})" },
            { LabelFilterTypes.EndWith, "(Right({0}, {3}) = {1})" },
            { LabelFilterTypes.NotEndWith, "(Right({0}, {3}) <> {1})" },
            { LabelFilterTypes.Contain, "(InStr(1, {0}, {1}) > 0)" },
            { LabelFilterTypes.NotContain, "(InStr(1, {0}, {1}) = 0)" },
            { LabelFilterTypes.Between, "(({0} >= {1}) AND ({0} <= {2}))" },
            { LabelFilterTypes.BetweenNotIncluding, "(({0} > {1}) AND ({0} < {2}))" },
            { LabelFilterTypes.NotBetween, "(({0} <= {1}) OR ({0} >= {2}))" },
            { LabelFilterTypes.NotBetweenNotIncluding, "(({0} < {1}) OR ({0} > {2}))" }
        };

        public string Cube { get; set; }

        public string SubCube { get; set; }

        public string HierarchyUniqueName { get; set; }

        public string LevelUniqueName { get; set; }

        /// <summary>
        /// Whether the level's calculated members are searched too.
        /// </summary>
        public bool UseCalculatedMembers { get; set; }

        /// <summary>
        /// The members of the level that meet the condition, compared by their properties in
        /// HierarchyUniqueName, as text: Filter(level.MEMBERS, condition), ALLMEMBERS with the
        /// calculated members; a group without conditions keeps all the members.
        /// </summary>
        public string BuildSet_QuerySearchCondition(string levelUniqueName, FilterOperationBase filter)
        {
            var members = string.Format(UseCalculatedMembers ? "{0}.ALLMEMBERS" : "{0}.MEMBERS", levelUniqueName);
            var condition = BuildCondition(filter);
            return condition.Length == 0 ? members : string.Format("Filter({0}, {1})", members, condition);
        }

        private string BuildCondition(FilterOperationBase filter)
        {
            var group = filter as FilterOperationGroup;
            if (group != null)
            {
                var conditions = group.Operations.Select(BuildCondition).Where(c => c.Length > 0).ToArray();
                return conditions.Length == 0
                    ? string.Empty
                    : "(" + string.Join(group.Operation == OperationTypes.Or ? " OR " : " AND ", conditions) + ")";
            }

            var operation = (FilterOperation)filter;
            var value = operation.Value ?? string.Empty;
            return string.Format(Conditions[operation.Condition],
                string.Format("{0}.CurrentMember.Properties({1})", HierarchyUniqueName, Quote(operation.PropertyName)),
                Quote(value), Quote(operation.Value2), value.Length.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An MDX string literal: "O""Neil" for O"Neil.
        /// </summary>
        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
