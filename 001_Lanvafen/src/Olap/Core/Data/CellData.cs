namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A cell of a cell set: its ordinal and its value.
    /// </summary>
    public class CellData : ICellData
    {
        public CellData(CellSetData owner, int cellOrdinal, CellValueData value)
        {
            Owner = owner;
            CellOrdinal = cellOrdinal;
            Value = value;
        }

        public CellSetData Owner { get; private set; }

        public int CellOrdinal { get; private set; }

        public CellValueData Value { get; private set; }

        /// <summary>
        /// The cell's FORMAT_STRING property; null when the query did not ask for it.
        /// </summary>
        public string FormatString
        {
            get { return Value.GetPropertyValue("FORMAT_STRING") as string; }
        }
    }
}
