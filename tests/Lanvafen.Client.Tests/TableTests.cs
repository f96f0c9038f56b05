/*
 * Checks Table's geometry for 3 columns and 4 rows of default size 80 by 24: a width change is
 * counted only after UpdateSize, line offsets are running sums, and visible ranges map a pixel
 * offset and length to indices.
 */
using garsaNex.Core;
using garsaNex.UI.TableGrid;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class TableTests
    {
        [Fact]
        public void Table_LineOffsetsAndVisibleRanges_FollowTheUpdatedSizes()
        {
            var table = new Table(3, 4, 80, 24);
            table.SetColumnWidth(1, 40);
            // Width is still 3 × 80 = 240 until UpdateSize recomputes it as 80 + 40 + 80 = 200.
            Assert.Equal(240f, table.Width);
            table.UpdateSize();

            Assert.Equal(200f, table.Width);
            Assert.Equal(96f, table.Height);
            Assert.Equal(80f, table.GetVerticalLineOffset(1));
            Assert.Equal(120f, table.GetVerticalLineOffset(2));
            Assert.Equal(48f, table.GetHorizontalLineOffset(2));

            Assert.Equal(Range.Create(0, 1), table.GetColumnsRange(70, 20));
            Assert.Equal(Range.Create(1, 1), table.GetColumnsRange(80, 40));
            Assert.Equal(Range.Create(2, 2), table.GetColumnsRange(150, 100));
            // An offset of 200 is the right edge, so no column is visible and the range is (-1,
            // -1).
            Assert.Equal(Range.Create(-1, -1), table.GetColumnsRange(200, 10));
            Assert.Equal(Range.Create(-1, -1), table.GetColumnsRange(0, 0));
            Assert.Equal(Range.Create(0, 2), table.GetRowsRange(-10, 60));
        }
    }
}
