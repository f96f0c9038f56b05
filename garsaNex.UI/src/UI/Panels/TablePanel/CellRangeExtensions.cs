using System;
using System.Collections.Generic;
using System.Linq;

namespace garsaNex.UI.Panels.TablePanel
{
    public static class CellRangeExtensions
    {
        public static int GetLeftColumn(this ICellRange range)
        {
            return range.Column;
        }

        public static int GetTopRow(this ICellRange range)
        {
            return range.Row;
        }

        /// <summary>
        /// The last column the range covers; one left of Column for a range with no columns.
        /// </summary>
        public static int GetRightColumn(this ICellRange range)
        {
            return range.Column + range.ColumnSpan - 1;
        }

        public static int GetBottomRow(this ICellRange range)
        {
            return range.Row + range.RowSpan - 1;
        }

        /// <summary>
        /// The cells both ranges cover; null when they share none.
        /// </summary>
        public static ICellRange Intersect(this ICellRange range, ICellRange other)
        {
            int left = Math.Max(range.GetLeftColumn(), other.GetLeftColumn());
            int top = Math.Max(range.GetTopRow(), other.GetTopRow());
            int right = Math.Min(range.GetRightColumn(), other.GetRightColumn());
            int bottom = Math.Min(range.GetBottomRow(), other.GetBottomRow());
            if (left > right || top > bottom)
                return null;

            return new CellRange(left, top, right - left + 1, bottom - top + 1);
        }

        /// <summary>
        /// True when every cell of other lies in range.
        /// </summary>
        public static bool Contains(this ICellRange range, ICellRange other)
        {
            return other.GetLeftColumn() >= range.GetLeftColumn() && other.GetRightColumn() <= range.GetRightColumn()
                && other.GetTopRow() >= range.GetTopRow() && other.GetBottomRow() <= range.GetBottomRow();
        }

        /// <summary>
        /// The smallest block that holds all the ranges (nulls skipped); null when there is none.
        /// </summary>
        public static ICellRange GetBoundingCellRange(this IEnumerable<ICellRange> ranges)
        {
            var list = ranges.Where(r => r != null).ToList();
            if (list.Count == 0)
                return null;

            int left = list.Min(r => r.GetLeftColumn());
            int top = list.Min(r => r.GetTopRow());
            int right = list.Max(r => r.GetRightColumn());
            int bottom = list.Max(r => r.GetBottomRow());
            return new CellRange(left, top, right - left + 1, bottom - top + 1);
        }
    }
}
