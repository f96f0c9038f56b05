/*
 * One cell: the name of its column and a value of any type.
 */
namespace Lanvafen.Olap.Core.Wrappers
{
    public class DataTableCellDefinition
    {
        public string ColumnName { get; set; }

        public object Value { get; set; }
    }
}
