using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A serialisable table: its columns, its rows of cells, and every cell's text in row order.
    /// </summary>
    public class DataTableWrapper
    {
        public DataTableWrapper()
        {
            Columns = new List<DataTableColumnDefinition>();
            Rows = new List<DataTableRowDefinition>();
            Items = new List<string>();
        }

        public List<DataTableColumnDefinition> Columns { get; set; }

        public List<DataTableRowDefinition> Rows { get; set; }

        public List<string> Items { get; set; }
    }
}
