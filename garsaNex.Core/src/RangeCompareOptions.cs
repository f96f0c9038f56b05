namespace garsaNex.Core
{
    /// <summary>
    /// Whether the bounds of a range belong to it when a value or another range is compared with it.
    /// </summary>
    public enum RangeCompareOptions
    {
        /// <summary>
        /// The bounds are outside the range.
        /// </summary>
        Open,

        /// <summary>
        /// The bounds are inside the range.
        /// </summary>
        Closed,

        /// <summary>
        /// The same as Closed.
        /// </summary>
        BoundsInclusive = Closed,
    }
}
