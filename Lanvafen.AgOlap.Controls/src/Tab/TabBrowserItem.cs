namespace Lanvafen.AgOlap.Controls.Tab
{
    /// <summary>
    /// A page of a TabBrowserControl.
    /// </summary>
    public class TabBrowserItem : garsaNex.UI.Controls.TabControl.TabItem
    {
    }
}
