using System.Collections.Generic;
using System.Linq;

namespace garsaNex.Core
{
    public static class RangeExtensions
    {
        /// <summary>
        /// The integers from Minimum to Maximum, both included; none for an invalid range.
        /// </summary>
        public static IEnumerable<int> Range(this Range<int> range)
        {
            return range.IsValid ? Enumerable.Range(range.Minimum, range.Length() + 1) : Enumerable.Empty<int>();
        }

        /// <summary>
        /// Maximum - Minimum: one less than the number of integers in the range.
        /// </summary>
        public static int Length(this Range<int> range)
        {
            return range.Maximum - range.Minimum;
        }
    }
}
