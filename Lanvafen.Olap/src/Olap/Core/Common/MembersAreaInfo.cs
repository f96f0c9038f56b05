using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// Lays a header tree (CellSetDataProvider's Columns or Rows) out into the cells of its area.
    /// Along the axis (columns for the columns area, rows for the rows area) each position of the
    /// cell set takes one cell: a member spans the positions of the members under it of the next
    /// hierarchy, and the members drilled down from it follow those positions. Across the axis
    /// each hierarchy takes one cell, drilled-down members in their parent's, a PivotDrillDepth
    /// deeper. Example, rows {2023 drilled down to Q1, Q2} x {Amount, Count}: 2023 at row 0 with
    /// span 2, Q1 at row 2 and Q2 at row 4, both of depth 1, and the measures in column 1.
    /// </summary>
    public class MembersAreaInfo
    {
        private readonly AreaType _areaType;

        public MembersAreaInfo(AreaType areaType)
        {
            _areaType = areaType;
            Members = new List<PivotMemberItem>();
            DrillDepth = new Dictionary<int, int>();
        }

        /// <summary>
        /// The items of the top members.
        /// </summary>
        public List<PivotMemberItem> Members { get; private set; }

        public int RowsCount { get; private set; }

        public int ColumnsCount { get; private set; }

        /// <summary>
        /// By hierarchy (header row of the columns area, header column of the rows area): the
        /// deepest PivotDrillDepth in it.
        /// </summary>
        public Dictionary<int, int> DrillDepth { get; private set; }

        public void Initialize(List<MemberInfo> members)
        {
            Members.Clear();
            DrillDepth.Clear();
            var positions = 0;
            foreach (var member in members)
                Members.Add(Layout(member, 0, 0, ref positions));

            var hierarchies = DrillDepth.Count;
            RowsCount = _areaType == AreaType.ColumnsArea ? hierarchies : positions;
            ColumnsCount = _areaType == AreaType.ColumnsArea ? positions : hierarchies;
        }

        private PivotMemberItem Layout(MemberInfo member, int hierarchy, int drillDepth, ref int position)
        {
            var item = new PivotMemberItem { Member = member, PivotDrillDepth = drillDepth };
            var start = position;
            var nested = member.Children.Where(c => c.HierarchyUniqueName != member.HierarchyUniqueName).ToList();
            foreach (var child in nested)
                item.Children.Add(Layout(child, hierarchy + 1, 0, ref position));
            if (nested.Count == 0)
                position++;
            item.ChildrenSize = position - start;

            int deepest;
            DrillDepth.TryGetValue(hierarchy, out deepest);
            DrillDepth[hierarchy] = System.Math.Max(deepest, drillDepth);

            var columns = _areaType == AreaType.ColumnsArea;
            item.RowIndex = columns ? hierarchy : start;
            item.ColumnIndex = columns ? start : hierarchy;
            item.RowSpan = columns ? 1 : item.ChildrenSize;
            item.ColumnSpan = columns ? item.ChildrenSize : 1;

            foreach (var child in member.Children.Where(c => c.HierarchyUniqueName == member.HierarchyUniqueName))
                item.DrillDownChildren.Add(Layout(child, hierarchy, drillDepth + 1, ref position));
            return item;
        }
    }
}
