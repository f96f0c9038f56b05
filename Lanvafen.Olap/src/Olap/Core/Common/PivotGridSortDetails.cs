using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// The sorts of a grid: per axis, either by the values of a tuple or by member properties (by
    /// hierarchy).
    /// </summary>
    public class PivotGridSortDetails
    {
        public PivotGridSortDetails()
        {
            Columns_SortByProperty = new Dictionary<string, SortByPropertyDescriptor>();
            Rows_SortByProperty = new Dictionary<string, SortByPropertyDescriptor>();
        }

        public SortByValueDescriptor Columns_SortByValue { get; set; }

        public SortByValueDescriptor Rows_SortByValue { get; set; }

        public Dictionary<string, SortByPropertyDescriptor> Columns_SortByProperty { get; set; }

        public Dictionary<string, SortByPropertyDescriptor> Rows_SortByProperty { get; set; }
    }
}
