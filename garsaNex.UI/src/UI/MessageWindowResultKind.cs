namespace garsaNex.UI
{
    /// <summary>
    /// How a message window was answered: None when it was closed without a button.
    /// </summary>
    public enum MessageWindowResultKind
    {
        None,
        OK,
        Cancel
    }
}
