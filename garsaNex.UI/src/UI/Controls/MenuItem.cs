using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    /// <summary>
    /// Menu entry with a header and an icon. A click on an entry without items raises Click and runs
    /// Command; an entry with items opens its submenu instead, on a click or when the mouse enters it.
    /// </summary>
    public class MenuItem : MenuBase
    {
        public static readonly DependencyProperty HeaderProperty = DependencyPropertyManager.Register("Header", typeof(object), typeof(MenuItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IconProperty = DependencyPropertyManager.Register("Icon", typeof(ImageSource), typeof(MenuItem), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandProperty = DependencyPropertyManager.Register("Command", typeof(ICommand), typeof(MenuItem), new PropertyMetadata(null, OnCommandPropertyChanged));

        public static readonly DependencyProperty CommandParameterProperty = DependencyPropertyManager.Register("CommandParameter", typeof(object), typeof(MenuItem), new PropertyMetadata(null, OnCommandPropertyChanged));

        /// <summary>
        /// While false the submenu stays closed.
        /// </summary>
        public static readonly DependencyProperty IsSubmenuEnabledProperty = DependencyPropertyManager.Register("IsSubmenuEnabled", typeof(bool), typeof(MenuItem), new PropertyMetadata(true, OnIsSubmenuEnabledPropertyChanged));

        /// <summary>
        /// The template's submenu popup follows this property.
        /// </summary>
        public static readonly DependencyProperty IsSubmenuOpenProperty = DependencyPropertyManager.Register("IsSubmenuOpen", typeof(bool), typeof(MenuItem), new PropertyMetadata(false, OnIsSubmenuOpenPropertyChanged));

        private IMenuItemParent menuItemParent;
        private MenuBase rootParent;

        public MenuItem()
        {
            DefaultStyleKey = typeof(MenuItem);
        }

        public event RoutedEventHandler Click;

        public event EventHandler SubMenuOpened;

        public event EventHandler SubMenuClosed;

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public bool IsSubmenuEnabled
        {
            get { return (bool)GetValue(IsSubmenuEnabledProperty); }
            set { SetValue(IsSubmenuEnabledProperty, value); }
        }

        public bool IsSubmenuOpen
        {
            get { return (bool)GetValue(IsSubmenuOpenProperty); }
            set { SetValue(IsSubmenuOpenProperty, value); }
        }

        /// <summary>
        /// The menu or menu item that holds this one; null while it is in none.
        /// </summary>
        public IMenuItemParent MenuItemParent
        {
            get { return menuItemParent; }
            internal set
            {
                menuItemParent = value;
                UpdateRole();
            }
        }

        /// <summary>
        /// The outermost menu of this item's tree, told of each click; the item's own children see
        /// it as theirs.
        /// </summary>
        public MenuBase RootParent
        {
            get { return rootParent; }
            internal set
            {
                rootParent = value;
                foreach (var child in ((IMenuItemParent)this).ChildMenuItems)
                    child.RootParent = value ?? this;
            }
        }

        /// <summary>
        /// Goes to the visual state of the item's place: TopLevel or Submenu (under another menu
        /// item), then Header (it has items) or Item.
        /// </summary>
        internal void UpdateRole()
        {
            var role = (MenuItemParent is MenuItem ? "Submenu" : "TopLevel") + (HasItems ? "Header" : "Item");
            VisualStateManager.GoToState(this, role, false);
        }

        /// <summary>
        /// The command's CanExecute for the current parameter disables the item too.
        /// </summary>
        protected override bool IsEnabledCore
        {
            get { return base.IsEnabledCore && (Command == null || Command.CanExecute(CommandParameter)); }
        }

        protected override void OnMenuItemAdded(MenuItem menuItem)
        {
            base.OnMenuItemAdded(menuItem);
            menuItem.RootParent = RootParent ?? this;
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "HasItems")
                UpdateRole();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (MenuItemParent == null)
                return;

            // Entering an item closes the submenu of the sibling entered before it.
            var current = MenuItemParent.CurrentMenuItem;
            if (current != null && current != this)
                current.IsSubmenuOpen = false;
            MenuItemParent.CurrentMenuItem = this;

            if (HasItems && IsSubmenuEnabled)
                IsSubmenuOpen = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // The release bubbles from a submenu item up to its parents; only the first one acts.
            if (e.Handled)
                return;
            e.Handled = true;

            if (HasItems)
                IsSubmenuOpen = IsSubmenuEnabled && !IsSubmenuOpen;
            else
                OnClick();
        }

        private void OnClick()
        {
            var handler = Click;
            if (handler != null)
                handler(this, new RoutedEventArgs());

            var command = Command;
            var commandParameter = CommandParameter;
            if (command != null && command.CanExecute(commandParameter))
                command.Execute(commandParameter);

            // The submenus that lead to this item close, then the outermost menu hears of the click.
            for (var parent = MenuItemParent as MenuItem; parent != null; parent = parent.MenuItemParent as MenuItem)
                parent.IsSubmenuOpen = false;

            if (RootParent != null)
                RootParent.OnMenuItemClick(this);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            CoerceValue(IsEnabledProperty);
        }

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menuItem = (MenuItem)d;
            if (e.Property == CommandProperty)
            {
                var oldCommand = (ICommand)e.OldValue;
                var newCommand = (ICommand)e.NewValue;
                if (oldCommand != null)
                    oldCommand.CanExecuteChanged -= menuItem.OnCanExecuteChanged;
                if (newCommand != null)
                    newCommand.CanExecuteChanged += menuItem.OnCanExecuteChanged;
            }
            menuItem.CoerceValue(IsEnabledProperty);
        }

        private static void OnIsSubmenuEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                ((MenuItem)d).IsSubmenuOpen = false;
        }

        private static void OnIsSubmenuOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var menuItem = (MenuItem)d;
            if ((bool)e.NewValue)
            {
                var handler = menuItem.SubMenuOpened;
                if (handler != null)
                    handler(menuItem, EventArgs.Empty);
                return;
            }

            // Closing a submenu closes the submenus opened from it.
            foreach (var child in ((IMenuItemParent)menuItem).ChildMenuItems)
                child.IsSubmenuOpen = false;

            var closed = menuItem.SubMenuClosed;
            if (closed != null)
                closed(menuItem, EventArgs.Empty);
        }
    }
}
