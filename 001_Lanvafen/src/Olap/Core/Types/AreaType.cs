namespace Lanvafen.Olap.Core.Types
{
    public enum AreaType
    {
        ColumnsArea,
        RowsArea,
        CellsArea
    }
}
