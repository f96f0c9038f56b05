using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// What the sort settings start from: the grid's sorts, and the tuples (by hierarchy) of the
    /// row and the column that the user picked; a tuple is null when none was picked.
    /// </summary>
    public class SortSettingsControlInfo
    {
        public PivotGridSortDetails SortDetails { get; set; }

        public Dictionary<string, ShortMemberInfo> Rows_Tuple { get; set; }

        public Dictionary<string, ShortMemberInfo> Columns_Tuple { get; set; }
    }
}
