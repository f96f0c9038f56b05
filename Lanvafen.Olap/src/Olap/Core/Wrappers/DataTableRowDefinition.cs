/*
 * One row of a table as a list of cells, each naming its column by ColumnName.
 */
using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Wrappers
{
    public class DataTableRowDefinition
    {
        public DataTableRowDefinition()
        {
            Cells = new List<DataTableCellDefinition>();
        }

        public List<DataTableCellDefinition> Cells { get; set; }
    }
}
