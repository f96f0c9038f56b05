using System;

namespace garsaNex.Core
{
    public static class Range
    {
        public static Range<T> Create<T>(T minimum, T maximum)
            where T : IComparable<T>
        {
            return new Range<T>(minimum, maximum);
        }

        /// <summary>
        /// The smallest range that holds both; when one of them is not valid, the other.
        /// </summary>
        public static Range<T> Union<T>(Range<T> first, Range<T> second)
            where T : IComparable<T>
        {
            if (!first.IsValid)
                return second;
            if (!second.IsValid)
                return first;
            return new Range<T>(
                first.Minimum.CompareTo(second.Minimum) <= 0 ? first.Minimum : second.Minimum,
                first.Maximum.CompareTo(second.Maximum) >= 0 ? first.Maximum : second.Maximum);
        }
    }
}
