using System;
using System.Windows;
using garsaNex.Core;

namespace garsaNex.UI.TableGrid
{
    /// <summary>
    /// Column widths and row heights of a TableControl, with the offsets of the lines between them.
    /// Width, Height and the offsets follow the widths and heights only after UpdateSize.
    /// </summary>
    internal class Table
    {
        private readonly float[] _columnWidths;
        private readonly float[] _rowHeights;
        /// <summary>
        /// Entry i is the left edge of column i; the last entry is the table's right edge.
        /// </summary>
        private readonly float[] _columnOffsets;
        private readonly float[] _rowOffsets;

        public Table(int columnCount, int rowCount, float defaultColumnWidth, float defaultRowHeight)
        {
            _columnWidths = new float[columnCount];
            _rowHeights = new float[rowCount];
            _columnOffsets = new float[columnCount + 1];
            _rowOffsets = new float[rowCount + 1];
            for (var i = 0; i < columnCount; i++)
                _columnWidths[i] = defaultColumnWidth;
            for (var i = 0; i < rowCount; i++)
                _rowHeights[i] = defaultRowHeight;
            UpdateSize();
        }

        public float Width
        {
            get { return _columnOffsets[_columnOffsets.Length - 1]; }
        }

        public float Height
        {
            get { return _rowOffsets[_rowOffsets.Length - 1]; }
        }

        public void SetColumnWidth(int column, float width)
        {
            _columnWidths[column] = width;
        }

        public void SetRowHeight(int row, float height)
        {
            _rowHeights[row] = height;
        }

        public void UpdateSize()
        {
            FillOffsets(_columnWidths, _columnOffsets);
            FillOffsets(_rowHeights, _rowOffsets);
        }

        /// <summary>
        /// The left edge of the column; a column count gives the right edge of the table.
        /// </summary>
        public float GetVerticalLineOffset(int column)
        {
            return _columnOffsets[column];
        }

        /// <summary>
        /// The top edge of the row; a row count gives the bottom edge of the table.
        /// </summary>
        public float GetHorizontalLineOffset(int row)
        {
            return _rowOffsets[row];
        }

        public Rect GetCellBounds(int column, int row, int columnSpan, int rowSpan)
        {
            var left = _columnOffsets[column];
            var top = _rowOffsets[row];
            return new Rect(left, top, _columnOffsets[column + columnSpan] - left, _rowOffsets[row + rowSpan] - top);
        }

        /// <summary>
        /// The first and last columns that show between offset and offset + length; (-1, -1) when
        /// none does.
        /// </summary>
        public Range<int> GetColumnsRange(float offset, float length)
        {
            return GetRange(_columnOffsets, offset, length);
        }

        public Range<int> GetRowsRange(float offset, float length)
        {
            return GetRange(_rowOffsets, offset, length);
        }

        private static void FillOffsets(float[] lengths, float[] offsets)
        {
            for (var i = 0; i < lengths.Length; i++)
                offsets[i + 1] = offsets[i] + lengths[i];
        }

        /// <summary>
        /// Line i (a column or a row) spans offsets[i] to offsets[i + 1]; it shows when that span
        /// overlaps offset to offset + length, more than at an edge.
        /// </summary>
        private static Range<int> GetRange(float[] offsets, float offset, float length)
        {
            var first = Math.Max(0, CountBelow(offsets, offset, true) - 1);
            var last = Math.Min(offsets.Length - 2, CountBelow(offsets, offset + length, false) - 1);
            return length > 0 && first <= last ? new Range<int>(first, last) : new Range<int>(-1, -1);
        }

        /// <summary>
        /// How many of the ascending offsets lie below value, or with inclusive, not above it.
        /// </summary>
        private static int CountBelow(float[] offsets, float value, bool inclusive)
        {
            int low = 0, high = offsets.Length;
            while (low < high)
            {
                var middle = (low + high) / 2;
                if (offsets[middle] < value || inclusive && offsets[middle] == value)
                    low = middle + 1;
                else
                    high = middle;
            }
            return low;
        }
    }
}
