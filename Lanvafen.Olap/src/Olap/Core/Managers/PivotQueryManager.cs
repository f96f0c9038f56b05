using System.Linq;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// The query of a pivot grid, to which the grid's drill actions are applied one at a time.
    /// </summary>
    public class PivotQueryManager
    {
        private readonly string _query;

        /// <param name="query">The grid's MDX query.</param>
        /// <param name="updateScript">The query's write-back script; a drill action leaves it as it is.</param>
        public PivotQueryManager(string query, string updateScript)
        {
            _query = query;
        }

        /// <summary>
        /// The query with the action applied to the member (a drill down hides the member itself).
        /// The axes' hierarchies are not known here, so the action applies to the member wherever it
        /// stands on its axis.
        /// </summary>
        public string PerformMemberAction(PerformMemberActionArgs args)
        {
            var axis = (AxisType)args.Axis;
            var ancestors = (args.Ancestors ?? Enumerable.Empty<MemberInfo>()).Select(a =>
                new ActionMemberInfo(axis, a.UniqueName, a.HierarchyUniqueName, a.LevelName, a.LevelDepth, Enumerable.Empty<ActionMemberInfo>()));
            var member = new ActionMemberInfo(axis, args.Member.UniqueName, args.Member.HierarchyUniqueName,
                args.Member.LevelName, args.Member.LevelDepth, ancestors);

            var queryTransform = new QueryTransform();
            switch (args.Action)
            {
                case MemberActionType.Expand:
                    queryTransform.AddAction(new MemberActionExpand(member));
                    break;
                case MemberActionType.Collapse:
                    queryTransform.AddAction(new MemberActionCollapse(member));
                    break;
                default:
                    queryTransform.AddAction(new MemberActionDrillDown(member, DrillDownMode.Full));
                    break;
            }

            return new DefaultQueryTransformEvaluator(QueryBuilderKind.Default).ApplyTransform(_query, queryTransform);
        }
    }
}
