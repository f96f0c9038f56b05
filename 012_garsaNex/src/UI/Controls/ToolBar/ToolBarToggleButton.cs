namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// Empty placeholder type with no members.
    /// </summary>
    public class ToolBarToggleButton
    {
    }
}
