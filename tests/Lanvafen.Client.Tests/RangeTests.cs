/*
 * Pins down the bounds rules of the generic Range type: ranges that share only an endpoint
 * intersect, containment depends on the RangeCompareOptions passed, a default or reversed range is
 * invalid, and Union of overlapping ranges spans both.
 */
using garsaNex.Core;
using Xunit;

namespace Lanvafen.Client.Tests
{
    public class RangeTests
    {
        [Fact]
        public void Range_IntersectionAndContainment_HonourTheBoundsOptions()
        {
            var range = Range.Create(2, 5);

            Assert.True(range.Intersects(Range.Create(5, 9)));
            Assert.True(range.Intersects(Range.Create(0, 2)));
            Assert.True(range.Intersects(Range.Create(3, 4)));
            Assert.False(range.Intersects(Range.Create(6, 9)));
            Assert.False(range.Intersects(default(Range<int>)));

            // With no options, the lower bound 2 counts as inside.
            Assert.True(range.ContainsValue(2));
            Assert.True(range.ContainsValue(5, RangeCompareOptions.BoundsInclusive));
            Assert.False(range.ContainsValue(5, RangeCompareOptions.Open));
            Assert.True(range.ContainsValue(4, RangeCompareOptions.Open));
            Assert.False(range.ContainsValue(6));

            var width = Range.Create(0.0, 100.0);
            Assert.True(width.ContainsRange(Range.Create(0.0, 100.0), RangeCompareOptions.Closed));
            Assert.False(width.ContainsRange(Range.Create(0.0, 100.0), RangeCompareOptions.Open));
            Assert.False(width.ContainsRange(Range.Create(50.0, 100.5), RangeCompareOptions.Closed));

            Assert.False(default(Range<int>).IsValid);
            Assert.False(default(Range<int>).ContainsValue(0));
            Assert.False(new Range<int>(0, -2).IsValid);
            // Union of 2..5 and 4..7 gives 2..7, and Range() yields every integer from start to
            // end, both included.
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, Range.Union(range, Range.Create(4, 7)).Range());
        }
    }
}
