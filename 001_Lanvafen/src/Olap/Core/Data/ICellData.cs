namespace Lanvafen.Olap.Core.Data
{
    public interface ICellData
    {
        CellValueData Value { get; }
    }
}
