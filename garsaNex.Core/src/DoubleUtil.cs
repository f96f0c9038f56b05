using System;

namespace garsaNex.Core
{
    /// <summary>
    /// Comparisons of doubles that allow for rounding errors.
    /// </summary>
    public static class DoubleUtil
    {
        /// <summary>
        /// About the smallest relative difference between two doubles.
        /// </summary>
        private const double Epsilon = 2.2204460492503131e-016;

        /// <summary>
        /// True when the two values differ by no more than rounding can explain.
        /// </summary>
        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
                return true;
            var tolerance = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            var delta = value1 - value2;
            return -tolerance < delta && delta < tolerance;
        }

        public static bool GreaterThan(double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }

        /// <summary>
        /// True when the two values differ by less than one unit of the given decimal digit.
        /// </summary>
        public static bool IsCloseTo(this double value, double other, int digits)
        {
            return Math.Abs(value - other) < Math.Pow(10, -digits);
        }

        /// <summary>
        /// value clamped to [min, max]; min wins when max is below it.
        /// </summary>
        public static double MinMaxConstraint(this double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }
    }
}
