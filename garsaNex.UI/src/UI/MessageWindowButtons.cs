namespace garsaNex.UI
{
    /// <summary>
    /// The buttons a message window shows.
    /// </summary>
    public enum MessageWindowButtons
    {
        OK,
        OKCancel,
        /// <summary>
        /// The same as OKCancel, under the spelling some callers use.
        /// </summary>
        OkCancel = OKCancel
    }
}
