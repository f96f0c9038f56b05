namespace garsaNex.UI
{
    /// <summary>
    /// A window button that closes the window with a false dialog result.
    /// </summary>
    public class CancelButtonDescription : WindowButtonDescription
    {
        public CancelButtonDescription()
        {
            Command = FloatingWindow.CloseWithDialogResultCommand;
            CommandParameter = false;
        }
    }
}
