using System.Windows.Controls;

namespace garsaNex.UI.Controls.ToolBar
{
    /// <summary>
    /// A line between toolbar items, drawn with the toolbar separator style.
    /// </summary>
    public class ToolBarItemSeparator : Separator
    {
        public ToolBarItemSeparator()
        {
            SetResourceReference(StyleProperty, System.Windows.Controls.ToolBar.SeparatorStyleKey);
        }
    }
}
