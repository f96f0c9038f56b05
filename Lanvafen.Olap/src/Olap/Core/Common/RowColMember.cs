using System;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A header cell of the pivot table: a member, a property value of a row member (IsProperty),
    /// or a cell covered by another's span (IsEmpty).
    /// </summary>
    [Serializable]
    public class RowColMember
    {
        public string Caption { get; set; }

        public string UniqueName { get; set; }

        public string Name { get; set; }

        public string LevelName { get; set; }

        public int LevelDepth { get; set; }

        public string HierarchyUniqueName { get; set; }

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }

        public bool DrilledDown { get; set; }

        public bool IsProperty { get; set; }

        public bool IsDublicate { get; set; }

        public bool IsEmpty { get; set; }

        /// <summary>
        /// True for a member that cannot be expanded (a leaf, a calculated or a repeated member).
        /// </summary>
        public bool IsEllipseIcon { get; set; }

        public bool ShowLeftBorder { get; set; }

        public bool ShowTopBorder { get; set; }

        public int MemberOrder { get; set; }

        public int MemberIndexInAxis { get; set; }

        /// <summary>
        /// How many drill-downs within its hierarchy lie above the member.
        /// </summary>
        public int PivotDrillDepth { get; set; }

        /// <summary>
        /// The number of positions that the member's own cell covers along its axis.
        /// </summary>
        public int ChildrenSize { get; set; }

        public MemberInfo Member { get; set; }
    }
}
