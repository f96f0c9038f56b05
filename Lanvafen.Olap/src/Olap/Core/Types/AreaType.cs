/*
 * Grid areas with singular and plural aliases, so Columns, Column and ColumnsArea are all 0.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum AreaType
    {
        ColumnsArea,
        RowsArea,
        CellsArea,
        Column = ColumnsArea,
        Columns = ColumnsArea,
        Row = RowsArea,
        Rows = RowsArea,
        Cell = CellsArea
    }
}
