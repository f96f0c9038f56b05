namespace garsaNex.UI.Controls
{
    /// <summary>
    /// The frame a FloatingWindow's template draws around it.
    /// </summary>
    public enum WindowFrameKind
    {
        /// <summary>
        /// A border.
        /// </summary>
        Border
    }
}
