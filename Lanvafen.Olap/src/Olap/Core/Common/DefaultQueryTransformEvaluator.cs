using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;
using Lanvafen.Olap.Mdx.Compiler;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Applies a QueryTransform to a finished SELECT: each axis's set is rewritten through the MDX
    /// object model in the forms that MdxQueryBuilder's nested mode writes while it builds the axes.
    /// For a member m of hierarchy h:
    /// drill down: the axis's set of h becomes Iif(m.Children.Count=0,m,m.Children) (HideSelf) or
    /// {{m}+{m.Children}}, crossed as Extract({drill} * Extract(set, others), hierarchies) when the
    /// axis has other hierarchies;
    /// expand: DrillDownMember(set, Hierarchize({tuples}), h, RECURSIVE);
    /// collapse: {{set} - {tuples with m replaced by Descendants(m, , AFTER)}};
    /// a sort by value: Order(set, (measure, tuple members), ASC|DESC), hierarchy kept, where the
    /// measure may stand in the tuple (a sort opened from a measure's cell); a sort by
    /// property (CellSetSortInfo, by hierarchy, of the same axis as the sort by value):
    /// Order(set, h.CurrentMember.Properties("property", TYPED), ASC|DESC), hierarchy kept;
    /// hide empty: NON EMPTY (a flag left off takes nothing away); custom dimension properties: added
    /// to DIMENSION PROPERTIES; rotation: axes 0 and 1 change places.
    /// An action stands on the axis the grid shows its member on, so with RotateAxes it rewrites the
    /// other axis of the query. Its tuple holds the member and, from its ancestors, the members of the
    /// axis's hierarchies before it; in Excel mode, or without the axes' hierarchies, it holds the
    /// member alone (and without them a drill down replaces the whole axis).
    /// </summary>
    public class DefaultQueryTransformEvaluator
    {
        private readonly QueryBuilderKind _queryBuilderKind;

        public DefaultQueryTransformEvaluator(QueryBuilderKind queryBuilderKind)
        {
            _queryBuilderKind = queryBuilderKind;
        }

        /// <summary>
        /// Drill downs, expands and collapses take in calculated members too (AddCalculatedMembers,
        /// INCLUDE_CALC_MEMBERS).
        /// </summary>
        public bool IncludeCustomCalculationsInDrillDown { get; set; }

        public string ApplyTransform(string mdx, QueryTransform queryTransform, QueryHierarchiesInfo hierarchiesInfo = null)
        {
            using (var provider = MdxDomProvider.CreateProvider())
            {
                var select = provider.ParseMdx(mdx) as MdxSelectStatement;
                if (select == null)
                    throw new ArgumentException("A query transform applies to a SELECT statement.", "mdx");

                foreach (var axis in select.Axes)
                {
                    var axisType = GetAxisType(axis.Name);
                    if (axisType == null)
                        continue;

                    var shownOn = queryTransform.RotateAxes ? axisType.Value.Flip() : axisType.Value;
                    var settings = new MdxActionsSettings(
                        hierarchiesInfo == null ? null : hierarchiesInfo.GetHierarchies(axisType.Value),
                        IncludeCustomCalculationsInDrillDown);
                    axis.Expression = ApplyActions(axis.Expression, queryTransform.GetAxisActions(shownOn), settings);

                    var transformInfo = queryTransform.GetAxisActionInfo(shownOn, true);
                    var sort = transformInfo.MeasuresSort as SortByValueDescriptor;
                    if (sort != null && (sort.Measure != null || (sort.Tuple != null && sort.Tuple.ContainsKey("[Measures]"))))
                        axis.Expression = Order(provider, axis.Expression, sort);
                    if (queryTransform.CellSetSortInfo != null)
                        foreach (var property in (axisType == AxisType.Columns ? queryTransform.CellSetSortInfo.ColumnsSortInfo : queryTransform.CellSetSortInfo.RowsSortInfo)
                            .Where(p => p.Value.Type != SortTypes.None))
                            axis.Expression = Function("Order", axis.Expression,
                                (MdxExpression)provider.ParseMdx(property.Key + ".CurrentMember.Properties(\"" + property.Value.Property + "\", TYPED)"),
                                Reference(property.Value.Type == SortTypes.Desc ? "DESC" : "ASC"));
                    if (transformInfo.HideEmpty)
                        axis.NonEmpty = true;
                    if (transformInfo.CustomDimensionProperties != null)
                        AddDimensionProperties(axis, transformInfo.CustomDimensionProperties.Values.SelectMany(p => p));
                }

                if (queryTransform.RotateAxes)
                    Rotate(select);

                var builder = new StringBuilder();
                provider.GenerateMdxFromDom(select, builder, new MdxGeneratorOptions());
                return builder.ToString();
            }
        }

        private static AxisType? GetAxisType(string axisName)
        {
            switch ((axisName ?? string.Empty).ToUpperInvariant())
            {
                case "0":
                case "COLUMNS":
                case "AXIS(0)":
                    return AxisType.Columns;
                case "1":
                case "ROWS":
                case "AXIS(1)":
                    return AxisType.Rows;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The actions of one axis, hierarchy by hierarchy. Of the actions on one tuple only the net
        /// state counts: an expand and a collapse cancel, a repeat is ignored, and a drill down that
        /// keeps its member clears both; of several drill downs on a hierarchy the last is kept.
        /// </summary>
        private MdxExpression ApplyActions(MdxExpression set, List<MemberAction> actions, MdxActionsSettings settings)
        {
            var hierarchies = settings.Hierarchies == null
                ? actions.Select(a => a.ActionMemberInfo.HierarchyUniqueName).Distinct().ToList()
                : settings.Hierarchies.Distinct().ToList();

            foreach (var hierarchy in hierarchies)
            {
                var expanded = new Dictionary<string, MdxTupleExpression>();
                var collapsed = new Dictionary<string, MdxTupleExpression>();
                MemberActionDrillDown drillDown = null;

                foreach (var action in actions.Where(a => a.ActionMemberInfo.HierarchyUniqueName == hierarchy))
                {
                    var slots = GetTupleSlots(action.ActionMemberInfo, settings.Hierarchies);
                    var key = slots == null ? null : string.Join(",", slots.Values);

                    var drill = action as MemberActionDrillDown;
                    if (drill != null)
                    {
                        drillDown = drill;
                        if (!drill.HideSelf && key != null)
                        {
                            expanded.Remove(key);
                            collapsed.Remove(key);
                        }
                    }
                    else if (key != null)
                    {
                        var own = action is MemberActionExpand ? expanded : collapsed;
                        var other = action is MemberActionExpand ? collapsed : expanded;
                        if (!other.Remove(key) && !own.ContainsKey(key))
                            own.Add(key, ActionTuple(slots, hierarchy, action is MemberActionCollapse, settings.Hierarchies));
                    }
                }

                if (drillDown != null)
                    set = DrillDownSet(set, drillDown, hierarchy, settings.Hierarchies);

                if (expanded.Count > 0)
                {
                    var drillDownMember = Function("DrillDownMember", set,
                        Function("Hierarchize", Set(expanded.Values.ToArray())),
                        Reference(hierarchy), Reference("RECURSIVE"));
                    if (settings.IncludeCustomCalculationsInDrillDown)
                        drillDownMember.Arguments.Add(Reference("INCLUDE_CALC_MEMBERS"));
                    set = drillDownMember;
                }

                if (collapsed.Count > 0)
                    set = Set(new MdxBinaryExpression(Set(set), "-", Set(collapsed.Values.ToArray())));
            }
            return set;
        }

        /// <summary>
        /// The members of an action's tuple by hierarchy: the member's own, and for each hierarchy
        /// before it on the axis the first of its ancestors there; null when one of them has none.
        /// </summary>
        private Dictionary<string, string> GetTupleSlots(ActionMemberInfo member, List<string> axisHierarchies)
        {
            var slots = new Dictionary<string, string>();
            if (axisHierarchies != null && _queryBuilderKind != QueryBuilderKind.Excel)
            {
                foreach (var hierarchy in axisHierarchies.TakeWhile(h => h != member.HierarchyUniqueName).Distinct())
                {
                    var ancestor = member.Ancestors.FirstOrDefault(a => a.HierarchyUniqueName == hierarchy);
                    if (ancestor == null)
                        return null;
                    slots.Add(hierarchy, ancestor.UniqueName);
                }
            }
            slots.Add(member.HierarchyUniqueName, member.UniqueName);
            return slots;
        }

        /// <summary>
        /// An expand's tuple: its slots. A collapse's: its member's descendants in place of the member, and, as the
        /// set it is taken from has all the axis's hierarchies, every member (h.Members) of those without a slot.
        /// </summary>
        private MdxTupleExpression ActionTuple(Dictionary<string, string> slots, string hierarchy, bool collapse, List<string> axisHierarchies)
        {
            var tuple = new MdxTupleExpression();
            foreach (var axisHierarchy in (collapse ? axisHierarchies ?? slots.Keys.ToList() : slots.Keys.ToList()).Distinct())
            {
                if (collapse && axisHierarchy == hierarchy)
                    tuple.Members.Add(WithCalculatedMembers(Function("Descendants", Reference(slots[hierarchy]), null, Reference("AFTER"))));
                else if (slots.ContainsKey(axisHierarchy))
                    tuple.Members.Add(Reference(slots[axisHierarchy]));
                else
                    tuple.Members.Add(new MdxPropertyExpression(Reference(axisHierarchy), IncludeCustomCalculationsInDrillDown ? "AllMembers" : "Members"));
            }
            return tuple;
        }

        private MdxExpression DrillDownSet(MdxExpression set, MemberActionDrillDown drillDown, string hierarchy, List<string> axisHierarchies)
        {
            var member = drillDown.ActionMemberInfo.UniqueName;
            MdxExpression children = WithCalculatedMembers(new MdxPropertyExpression(Reference(member), "Children"));
            MdxExpression drill = drillDown.HideSelf
                ? (MdxExpression)Function("Iif",
                    new MdxBinaryExpression(new MdxPropertyExpression(children, "Count"), "=", new MdxConstantExpression("0")),
                    Reference(member), children)
                : Set(new MdxBinaryExpression(Set(Reference(member)), "+", Set(children)));

            if (axisHierarchies == null || axisHierarchies.Distinct().Count() < 2)
                return drill;

            var others = Function("Extract", set);
            others.Arguments.AddRange(axisHierarchies.Distinct().Where(h => h != hierarchy).Select(Reference));
            var extract = Function("Extract", new MdxBinaryExpression(Set(drill), "*", others));
            extract.Arguments.AddRange(axisHierarchies.Distinct().Select(Reference));
            return extract;
        }

        private MdxExpression WithCalculatedMembers(MdxExpression set)
        {
            return IncludeCustomCalculationsInDrillDown ? Function("AddCalculatedMembers", set) : set;
        }

        /// <summary>
        /// Order(set, (measure, tuple members), ASC|DESC): ASC and DESC keep each member under its
        /// parent and order siblings by value. The measure may name several members (a tuple's
        /// parts joined by commas).
        /// </summary>
        private static MdxExpression Order(MdxDomProvider provider, MdxExpression set, SortByValueDescriptor sort)
        {
            var members = sort.Measure == null ? new List<string>() : new List<string> { sort.Measure.UniqueName };
            if (sort.Tuple != null)
                members.AddRange(sort.Tuple.Values.Select(m => m.UniqueName));
            var tuple = (MdxExpression)provider.ParseMdx("(" + string.Join(", ", members) + ")");
            return Function("Order", set, tuple, Reference(sort.Type == SortTypes.Desc ? "DESC" : "ASC"));
        }

        private static void AddDimensionProperties(MdxAxis axis, IEnumerable<string> properties)
        {
            foreach (var property in properties)
            {
                bool present = axis.DimensionProperties.Any(p =>
                    (p is MdxObjectReferenceExpression && ((MdxObjectReferenceExpression)p).UniqueName == property) ||
                    (p is MdxConstantExpression && ((MdxConstantExpression)p).Value == property));
                if (!present)
                    axis.DimensionProperties.Add(Reference(property));
            }
        }

        /// <summary>
        /// Columns and rows change places; a query with columns only gets an empty set on columns.
        /// </summary>
        private static void Rotate(MdxSelectStatement select)
        {
            foreach (var axis in select.Axes)
            {
                var axisType = GetAxisType(axis.Name);
                if (axisType == null)
                    continue;
                axis.Name = char.IsDigit(axis.Name[0]) ? ((int)axisType.Value.Flip()).ToString() : axisType.Value.Flip().ToString().ToUpperInvariant();
            }

            if (select.Axes.All(a => GetAxisType(a.Name) != AxisType.Columns) && select.Axes.Any(a => GetAxisType(a.Name) == AxisType.Rows))
                select.Axes.Add(new MdxAxis("0", new MdxSetExpression()));
            var ordered = select.Axes.OrderBy(a => (int?)GetAxisType(a.Name) ?? int.MaxValue).ToList();
            select.Axes.Clear();
            select.Axes.AddRange(ordered);
        }

        private static MdxFunctionExpression Function(string name, params MdxExpression[] arguments)
        {
            var function = new MdxFunctionExpression(name);
            function.Arguments.AddRange(arguments);
            return function;
        }

        private static MdxSetExpression Set(params MdxExpression[] elements)
        {
            var set = new MdxSetExpression();
            set.Elements.AddRange(elements);
            return set;
        }

        private static MdxObjectReferenceExpression Reference(string name)
        {
            return new MdxObjectReferenceExpression(name);
        }
    }
}
