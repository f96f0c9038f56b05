using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Mdx;

namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// The pivot grid that runs its own query: the drill actions on its members go into the
    /// mentor's query transform, whose history the mentor keeps, and the query with that transform
    /// is loaded through OlapDataLoader and shown.
    /// </summary>
    public class UpdateablePivotGridControl : PivotGridControl
    {
        public string Connection { get; set; }

        /// <summary>
        /// The grid's MDX query before its transform.
        /// </summary>
        public string Query { get; set; }

        public IDataLoader OlapDataLoader { get; set; }

        public IUpdateablePivotGridControlMentor Mentor { get; set; }

        /// <summary>
        /// Puts the member's children in its place on the axis the grid shows it on (the member
        /// stands under its ancestors' tuple) and shows the query with the new transform once it
        /// is loaded; only then the transform before goes into the history and the new one becomes
        /// the mentor's, so a drill whose query fails leaves both as they were.
        /// </summary>
        public void ExecuteDrillDown(MemberInfo member, AxisType axis)
        {
            IEnumerable<ActionMemberInfo> ancestors = member.GetAncestors(false).Select(a =>
                new ActionMemberInfo(axis, a.UniqueName, a.HierarchyUniqueName, a.LevelName, a.LevelDepth, Enumerable.Empty<ActionMemberInfo>()));
            QueryTransform transform = Mentor.QueryTransform.Clone();
            transform.AddAction(new MemberActionDrillDown(
                new ActionMemberInfo(axis, member.UniqueName, member.HierarchyUniqueName, member.LevelName, member.LevelDepth, ancestors),
                DrillDownMode.Full));

            string mdx = new DefaultQueryTransformEvaluator(QueryBuilderKind.Default).ApplyTransform(Query, transform, GetHierarchiesInfo());
            OlapDataLoader.CreateLoadCellSetTask(CommandHelper.CreateMdxQueryArgs(Connection, mdx)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    LogManager.LogError(this, t.Exception.GetBaseException());
                    return;
                }
                Mentor.HistoryManager.AddHistoryItem(Mentor.QueryTransform);
                Mentor.QueryTransform = transform;
                AxisIsRotated = transform.RotateAxes;
                CellSetData = t.Result;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The hierarchies of the query's axes, read from the cell set shown (a drill down keeps
        /// them); with them a drill down keeps the other hierarchies of its axis.
        /// </summary>
        private QueryHierarchiesInfo GetHierarchiesInfo()
        {
            if (CellSetData == null)
            {
                return null;
            }
            List<string> shownColumns = GetHierarchies(0);
            List<string> shownRows = GetHierarchies(1);
            return new QueryHierarchiesInfo
            {
                ColumnHierarchies = AxisIsRotated ? shownRows : shownColumns,
                RowHierarchies = AxisIsRotated ? shownColumns : shownRows
            };
        }

        private List<string> GetHierarchies(int axis)
        {
            return CellSetData.Axes.Count > axis ? CellSetData.Axes[axis].Hierarchies.Select(h => h.UniqueName).ToList() : null;
        }
    }
}
