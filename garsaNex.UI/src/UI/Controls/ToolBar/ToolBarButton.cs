namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// A toolbar button that raises Click and runs its Command.
    /// </summary>
    public class ToolBarButton : ToolBarButtonBase
    {
    }
}
