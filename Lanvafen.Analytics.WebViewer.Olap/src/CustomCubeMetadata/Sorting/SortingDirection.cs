namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting
{
    /// <summary>
    /// Направление сортирвоки
    /// </summary>
    public enum SortingDirection
    {
        /// <summary>
        /// Descending is zero, so an unset direction means Descending, not None.
        /// </summary>
        Descending = 0,
        Ascending = 1,
        None = 2,

        /// <summary>
        /// The name that the sorting by measure uses for Descending.
        /// </summary>
        Desc = Descending
    }
}
