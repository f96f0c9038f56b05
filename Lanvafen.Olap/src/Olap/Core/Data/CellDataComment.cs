namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The comment that a user keeps on a cell (on the cell's tuple).
    /// </summary>
    public class CellDataComment
    {
        public string Text { get; set; }
    }
}
