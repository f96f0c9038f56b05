/*
 * One column, with a Name that cells give as ColumnName, and a Caption.
 */
namespace Lanvafen.Olap.Core.Wrappers
{
    public class DataTableColumnDefinition
    {
        public string Name { get; set; }

        public string Caption { get; set; }
    }
}
