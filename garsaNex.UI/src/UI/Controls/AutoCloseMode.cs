namespace garsaNex.UI.Controls
{
    /// <summary>
    /// What closes a DropDownButton's drop-down besides another click on the button.
    /// </summary>
    public enum AutoCloseMode
    {
        /// <summary>
        /// Nothing else.
        /// </summary>
        None
    }
}
