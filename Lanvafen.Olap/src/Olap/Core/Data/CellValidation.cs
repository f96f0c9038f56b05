namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// The check of a cell change: valid until a validator says otherwise and gives the reason.
    /// </summary>
    public class CellValidation
    {
        public CellValidation(CellChange cellChange)
        {
            CellChange = cellChange;
            IsValid = true;
        }

        public CellChange CellChange { get; private set; }

        public bool IsValid { get; set; }

        public string ValidationError { get; set; }
    }
}
