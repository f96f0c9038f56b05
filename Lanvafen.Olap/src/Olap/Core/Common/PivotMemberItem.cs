using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A header member laid out in its area: its cell (RowIndex, ColumnIndex and spans), the
    /// members of the next hierarchy under it (Children) and the members drilled down from it
    /// (DrillDownChildren), which follow its own cells along the axis.
    /// </summary>
    public class PivotMemberItem
    {
        public PivotMemberItem()
        {
            Children = new List<PivotMemberItem>();
            DrillDownChildren = new List<PivotMemberItem>();
        }

        public MemberInfo Member { get; set; }

        public List<PivotMemberItem> Children { get; private set; }

        public List<PivotMemberItem> DrillDownChildren { get; private set; }

        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }

        /// <summary>
        /// The number of positions that the member's own cell covers: those of its Children, or
        /// its own one.
        /// </summary>
        public int ChildrenSize { get; set; }

        public int PivotDrillDepth { get; set; }
    }
}
