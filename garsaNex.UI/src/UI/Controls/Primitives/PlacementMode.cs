namespace garsaNex.UI.Controls.Primitives
{
    /// <summary>
    /// Where a drop-down opens against its button.
    /// </summary>
    public enum PlacementMode
    {
        /// <summary>
        /// Below the button.
        /// </summary>
        Bottom
    }
}
