namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// Empty placeholder type with no members; the tray hosts ToolBar instances, not this class.
    /// </summary>
    public class ToolBarButton
    {
    }
}
