namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// The buttons a FloatingDialog shows.
    /// </summary>
    public enum FloatingDialogButtons
    {
        OkCancel
    }
}
