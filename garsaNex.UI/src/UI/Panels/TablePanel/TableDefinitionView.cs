using System;
using System.Windows;
using garsaNex.Core;

namespace garsaNex.UI.Panels.TablePanel
{
    /// <summary>
    /// Column widths and row heights of a table panel, and where its cells and grid lines lie.
    /// Each line between two cells is one pixel wide and owns its own pixel: column i starts one
    /// pixel right of vertical line i and ends where line i + 1 starts. The outer lines take a
    /// pixel only on the edges that Border names. Rows work the same way with horizontal lines.
    /// </summary>
    public class TableDefinitionView
    {
        private const float LineThickness = 1f;

        private readonly TableBorder _border;
        private float[] _columnWidths;
        private float[] _rowHeights;
        /// <summary>
        /// Entry i is where vertical line i starts; entry ColumnsCount is the table's right line.
        /// </summary>
        private float[] _verticalLineOffsets;
        private float[] _horizontalLineOffsets;
        private bool _offsetsDirty;

        public TableDefinitionView(int columnsCount, int rowsCount, float columnWidth, float rowHeight, TableBorder border)
        {
            _border = border;
            SetSize(columnsCount, rowsCount, columnWidth, rowHeight);
        }

        /// <summary>
        /// Occurs when a width, a height or the number of columns or rows changes.
        /// </summary>
        public event EventHandler Changed;

        public TableBorder Border
        {
            get { return _border; }
        }

        public int ColumnsCount
        {
            get { return _columnWidths.Length; }
        }

        public int RowsCount
        {
            get { return _rowHeights.Length; }
        }

        /// <summary>
        /// The width of the whole table, lines included.
        /// </summary>
        public float Width
        {
            get { return GetVerticalLineOffset(ColumnsCount) + GetVerticalLineThickness(ColumnsCount); }
        }

        public float Height
        {
            get { return GetHorizontalLineOffset(RowsCount) + GetHorizontalLineThickness(RowsCount); }
        }

        public float GetColumnWidth(int column)
        {
            return _columnWidths[column];
        }

        public float GetRowHeight(int row)
        {
            return _rowHeights[row];
        }

        public void SetColumnWidth(int column, float width)
        {
            _columnWidths[column] = width;
            Invalidate();
        }

        /// <summary>
        /// Gives every column the width.
        /// </summary>
        public void SetColumnWidth(float width)
        {
            Fill(_columnWidths, width);
            Invalidate();
        }

        public void SetRowHeight(int row, float height)
        {
            _rowHeights[row] = height;
            Invalidate();
        }

        /// <summary>
        /// Gives every row the height.
        /// </summary>
        public void SetRowHeight(float height)
        {
            Fill(_rowHeights, height);
            Invalidate();
        }

        /// <summary>
        /// Makes a table of columnsCount columns of columnWidth and rowsCount rows of rowHeight;
        /// earlier sizes are dropped.
        /// </summary>
        public void Resize(int columnsCount, int rowsCount, float columnWidth, float rowHeight)
        {
            SetSize(columnsCount, rowsCount, columnWidth, rowHeight);
            Invalidate();
        }

        /// <summary>
        /// Computes the line offsets from the current widths and heights. The offsets are also
        /// brought up to date on the first read after a change.
        /// </summary>
        public void UpdateSize()
        {
            _verticalLineOffsets = GetLineOffsets(_columnWidths, GetVerticalLineThickness);
            _horizontalLineOffsets = GetLineOffsets(_rowHeights, GetHorizontalLineThickness);
            _offsetsDirty = false;
        }

        /// <summary>
        /// Where vertical line column starts: the left line of that column, or with ColumnsCount
        /// the table's right line.
        /// </summary>
        public float GetVerticalLineOffset(int column)
        {
            EnsureOffsets();
            return _verticalLineOffsets[column];
        }

        public float GetHorizontalLineOffset(int row)
        {
            EnsureOffsets();
            return _horizontalLineOffsets[row];
        }

        /// <summary>
        /// Where the cells of the column start, right of its left line.
        /// </summary>
        public float GetColumnOffset(int column)
        {
            return GetVerticalLineOffset(column) + GetVerticalLineThickness(column);
        }

        public float GetRowOffset(int row)
        {
            return GetHorizontalLineOffset(row) + GetHorizontalLineThickness(row);
        }

        /// <summary>
        /// The cells of the block, lines between them included and its outer lines left out;
        /// Rect.Empty for a block without columns or rows.
        /// </summary>
        public Rect GetCellBounds(int column, int row, int columnSpan, int rowSpan)
        {
            if (columnSpan <= 0 || rowSpan <= 0)
                return Rect.Empty;

            float left = GetColumnOffset(column);
            float top = GetRowOffset(row);
            return new Rect(left, top,
                GetVerticalLineOffset(column + columnSpan) - left,
                GetHorizontalLineOffset(row + rowSpan) - top);
        }

        public Rect GetCellBounds(ICellRange cellRange)
        {
            return GetCellBounds(cellRange.Column, cellRange.Row, cellRange.ColumnSpan, cellRange.RowSpan);
        }

        /// <summary>
        /// The first and last columns that show, wholly or in part, between offset and
        /// offset + length (a column with its left line); (-1, -1) when none does.
        /// </summary>
        public Range<int> GetColumnsRange(float offset, float length)
        {
            EnsureOffsets();
            return GetRange(_verticalLineOffsets, offset, length);
        }

        public Range<int> GetRowsRange(float offset, float length)
        {
            EnsureOffsets();
            return GetRange(_horizontalLineOffsets, offset, length);
        }

        /// <summary>
        /// The cell under the point, which is in table coordinates (a cell with its left and top
        /// lines); null outside the table.
        /// </summary>
        public ICellRange HitTest(Point point)
        {
            EnsureOffsets();
            int column = GetIndex(_verticalLineOffsets, (float)point.X, Width);
            int row = GetIndex(_horizontalLineOffsets, (float)point.Y, Height);
            return column < 0 || row < 0 ? null : new CellRange(column, row);
        }

        protected virtual void OnChanged()
        {
            var handler = Changed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Invalidate()
        {
            _offsetsDirty = true;
            OnChanged();
        }

        private void SetSize(int columnsCount, int rowsCount, float columnWidth, float rowHeight)
        {
            _columnWidths = new float[columnsCount];
            _rowHeights = new float[rowsCount];
            Fill(_columnWidths, columnWidth);
            Fill(_rowHeights, rowHeight);
            _offsetsDirty = true;
        }

        private void EnsureOffsets()
        {
            if (_offsetsDirty)
                UpdateSize();
        }

        private static void Fill(float[] lengths, float length)
        {
            for (int i = 0; i < lengths.Length; i++)
                lengths[i] = length;
        }

        private float GetVerticalLineThickness(int line)
        {
            return GetLineThickness(line, ColumnsCount, TableBorder.Left, TableBorder.Right);
        }

        private float GetHorizontalLineThickness(int line)
        {
            return GetLineThickness(line, RowsCount, TableBorder.Top, TableBorder.Bottom);
        }

        private float GetLineThickness(int line, int count, TableBorder first, TableBorder last)
        {
            if (line == 0)
                return (_border & first) != 0 ? LineThickness : 0f;
            if (line == count)
                return (_border & last) != 0 ? LineThickness : 0f;
            return LineThickness;
        }

        private static float[] GetLineOffsets(float[] lengths, Func<int, float> lineThickness)
        {
            var offsets = new float[lengths.Length + 1];
            for (int i = 0; i < lengths.Length; i++)
                offsets[i + 1] = offsets[i] + lineThickness(i) + lengths[i];
            return offsets;
        }

        /// <summary>
        /// Column or row i, with its leading line, spans offsets[i] to offsets[i + 1]; it shows
        /// when that span overlaps offset to offset + length.
        /// </summary>
        private static Range<int> GetRange(float[] offsets, float offset, float length)
        {
            int count = offsets.Length - 1;
            int first = Math.Max(0, CountBelow(offsets, offset, true) - 1);
            int last = Math.Min(count - 1, CountBelow(offsets, offset + length, false) - 1);
            return length > 0 && first <= last ? new Range<int>(first, last) : new Range<int>(-1, -1);
        }

        /// <summary>
        /// The column or row whose span holds value, the last one reaching to end; -1 outside.
        /// </summary>
        private static int GetIndex(float[] offsets, float value, float end)
        {
            if (value < 0 || value >= end || offsets.Length == 1)
                return -1;

            return Math.Min(offsets.Length - 2, CountBelow(offsets, value, true) - 1);
        }

        /// <summary>
        /// How many of the ascending offsets lie below value, or with inclusive, not above it.
        /// </summary>
        private static int CountBelow(float[] offsets, float value, bool inclusive)
        {
            int low = 0, high = offsets.Length;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (offsets[middle] < value || inclusive && offsets[middle] == value)
                    low = middle + 1;
                else
                    high = middle;
            }
            return low;
        }
    }
}
