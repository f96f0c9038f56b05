using System;

namespace garsaNex.Core
{
    /// <summary>
    /// The values from Minimum to Maximum. A range is valid when made by the constructor with
    /// Minimum not above Maximum; default(Range&lt;T&gt;) is not valid, and an invalid range holds nothing.
    /// </summary>
    public struct Range<T>
        where T : IComparable<T>
    {
        private readonly T minimum;
        private readonly T maximum;
        private readonly bool isSet;

        public Range(T minimum, T maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.isSet = true;
        }

        public T Minimum
        {
            get { return this.minimum; }
        }

        public T Maximum
        {
            get { return this.maximum; }
        }

        public bool IsValid
        {
            get { return this.isSet && this.minimum.CompareTo(this.maximum) <= 0; }
        }

        /// <summary>
        /// True when the two valid ranges share at least one value, bounds included.
        /// </summary>
        public bool Intersects(Range<T> other)
        {
            return IsValid && other.IsValid
                && this.minimum.CompareTo(other.maximum) <= 0
                && other.minimum.CompareTo(this.maximum) <= 0;
        }

        public bool ContainsValue(T value, RangeCompareOptions options = RangeCompareOptions.Closed)
        {
            if (!IsValid)
                return false;
            var fromMinimum = value.CompareTo(this.minimum);
            var toMaximum = value.CompareTo(this.maximum);
            return options == RangeCompareOptions.Closed
                ? fromMinimum >= 0 && toMaximum <= 0
                : fromMinimum > 0 && toMaximum < 0;
        }

        /// <summary>
        /// True when both bounds of the valid range other lie in this range.
        /// </summary>
        public bool ContainsRange(Range<T> other, RangeCompareOptions options)
        {
            return other.IsValid && ContainsValue(other.minimum, options) && ContainsValue(other.maximum, options);
        }
    }
}
