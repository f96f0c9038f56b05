using System.Windows;
using System.Windows.Input;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A menu item whose submenu is a bar showing Content instead of items; it opens when the mouse enters
    /// the item.
    /// </summary>
    public class BarMenuItem : MenuItem
    {
        public static readonly DependencyProperty ContentProperty = DependencyPropertyManager.Register("Content", typeof(object), typeof(BarMenuItem), new PropertyMetadata(null));

        public BarMenuItem()
        {
            DefaultStyleKey = typeof(BarMenuItem);
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// The context menu the item is in, through any submenus; null outside one.
        /// </summary>
        public ContextMenu Menu
        {
            get
            {
                var parent = MenuItemParent;
                while (parent is MenuItem)
                    parent = ((MenuItem)parent).MenuItemParent;
                return parent as ContextMenu;
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (IsSubmenuEnabled)
                IsSubmenuOpen = true;
        }
    }
}
