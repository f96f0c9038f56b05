namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// How a FloatingDialog was closed: Ok by its OK button, Cancel otherwise.
    /// </summary>
    public enum FloatingDialogResult
    {
        Cancel,
        Ok
    }
}
