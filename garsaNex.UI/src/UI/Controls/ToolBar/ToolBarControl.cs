namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// The later name of ToolBar: the same toolbar of items, named apart from its namespace.
    /// </summary>
    public class ToolBarControl : ToolBar
    {
    }
}
