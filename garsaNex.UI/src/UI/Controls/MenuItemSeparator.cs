using System.Windows.Controls;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A line between menu items, drawn with the menu separator style.
    /// </summary>
    public class MenuItemSeparator : Separator
    {
        public MenuItemSeparator()
        {
            SetResourceReference(StyleProperty, System.Windows.Controls.MenuItem.SeparatorStyleKey);
        }
    }
}
