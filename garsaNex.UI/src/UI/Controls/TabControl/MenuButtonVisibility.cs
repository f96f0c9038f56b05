namespace garsaNex.UI.Controls.TabControl
{
    /// <summary>
    /// When the tab strip shows its menu of tabs.
    /// </summary>
    public enum MenuButtonVisibility
    {
        /// <summary>
        /// Only while some tabs do not fit in the strip.
        /// </summary>
        Auto
    }
}
