namespace garsaNex.UI.Controls
{
    /// <summary>
    /// Whether a FloatingWindow is shown, and how.
    /// </summary>
    public enum WindowStatus
    {
        /// <summary>
        /// Not shown; the default.
        /// </summary>
        Hidden,

        /// <summary>
        /// Shown by Show, beside the rest of the page.
        /// </summary>
        Floating,

        /// <summary>
        /// Shown by ShowDialog, over a backdrop that takes the clicks for the rest of the page.
        /// </summary>
        Modal
    }
}
