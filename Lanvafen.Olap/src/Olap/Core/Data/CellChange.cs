namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A new text that the user typed into a cell, with the text that the cell showed before.
    /// </summary>
    public class CellChange
    {
        public CellChange(CellData cellData, string newText, string oldText)
        {
            CellData = cellData;
            NewText = newText;
            OldText = oldText;
        }

        public CellData CellData { get; private set; }

        public string NewText { get; private set; }

        public string OldText { get; private set; }
    }
}
