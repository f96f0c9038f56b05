using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// A WPF context menu, so ContextMenuService takes it, of garsaNex menu items: they are their own
    /// containers with this menu as their parent, a click on one that has no items closes the menu, and
    /// closing the menu closes their submenus. Opening comes before the menu opens and can keep it closed;
    /// Opened follows it as a plain event.
    /// </summary>
    public class ContextMenu : System.Windows.Controls.ContextMenu, IMenuItemParent
    {
        static ContextMenu()
        {
            IsOpenProperty.OverrideMetadata(typeof(ContextMenu), new FrameworkPropertyMetadata(false, null, CoerceIsOpen));
        }

        public ContextMenu()
        {
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnItemMouseLeftButtonUp), true);
        }

        public event EventHandler<CancelEventArgs> Opening;

        /// <summary>
        /// Raised once the menu is open.
        /// </summary>
        public new event EventHandler Opened;

        MenuItem IMenuItemParent.CurrentMenuItem { get; set; }

        IEnumerable<MenuItem> IMenuItemParent.ChildMenuItems
        {
            get { return Items.OfType<MenuItem>(); }
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.OldItems != null)
                foreach (var item in e.OldItems.OfType<MenuItem>())
                    item.MenuItemParent = null;
            foreach (var item in Items.OfType<MenuItem>())
                item.MenuItemParent = this;
        }

        protected override void OnOpened(RoutedEventArgs e)
        {
            base.OnOpened(e);
            var handler = Opened;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected override void OnClosed(RoutedEventArgs e)
        {
            base.OnClosed(e);
            foreach (var item in Items.OfType<MenuItem>())
                item.IsSubmenuOpen = false;
        }

        private static object CoerceIsOpen(DependencyObject d, object value)
        {
            var menu = (ContextMenu)d;
            if (!(bool)value || menu.IsOpen)
                return value;

            var e = new CancelEventArgs();
            var handler = menu.Opening;
            if (handler != null)
                handler(menu, e);
            return !e.Cancel;
        }

        private void OnItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            var item = source == null ? null : source.VisualAncestorsAndSelf().OfType<MenuItem>().FirstOrDefault();
            if (item != null && !item.HasItems && !(item is BarMenuItem))
                IsOpen = false;
        }
    }
}
