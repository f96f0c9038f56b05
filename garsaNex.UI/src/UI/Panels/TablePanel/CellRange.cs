using garsaNex.Core;

namespace garsaNex.UI.Panels.TablePanel
{
    /// <summary>
    /// A block of table cells. Derived ranges carry the data of the cell they describe; two ranges
    /// are equal only when they are the same object (compare positions with CellRangeUtils.AreEqual).
    /// </summary>
    public class CellRange : ICellRange
    {
        public CellRange()
        {
        }

        /// <summary>
        /// The single cell at column and row.
        /// </summary>
        public CellRange(int column, int row)
            : this(column, row, 1, 1)
        {
        }

        public CellRange(int column, int row, int columnSpan, int rowSpan)
        {
            Column = column;
            Row = row;
            ColumnSpan = columnSpan;
            RowSpan = rowSpan;
        }

        public int Column { get; set; }

        public int Row { get; set; }

        public int ColumnSpan { get; set; }

        public int RowSpan { get; set; }

        /// <summary>
        /// The block from the columns and rows of two ranges, both ends included. A range that is
        /// not valid or starts below 0 (a table's (-1, -1) for "nothing shows") gives a span of 0.
        /// </summary>
        public static CellRange CreateCellRange(Range<int> columnRange, Range<int> rowRange)
        {
            return new CellRange(columnRange.Minimum, rowRange.Minimum, GetSpan(columnRange), GetSpan(rowRange));
        }

        private static int GetSpan(Range<int> range)
        {
            return range.IsValid && range.Minimum >= 0 ? range.Length() + 1 : 0;
        }
    }
}
