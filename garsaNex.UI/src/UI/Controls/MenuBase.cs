/*
 * Abstract base for an items control that builds a menu from its Items. It keeps every MenuItem it
 * owns in a private list and sets itself as each item's MenuItemParent and RootParent. MenuItem
 * objects placed directly in Items are attached and detached from OnItemsChanged. Data items get a
 * generated container, which is attached in PrepareContainerForItemOverride and detached in
 * ClearContainerForItemOverride. After changes, HasItems is recomputed from Items.Count and
 * reported through PropertyChanged, and subclasses react through the virtual added, removed and
 * click hooks.
 */
using System;
using System.Windows;
using System.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Controls;
using garsaNex.XamlCore;

namespace garsaNex.UI.Controls
{
    public abstract class MenuBase : ItemsControl, IMenuItemParent, INotifyPropertyChanged, IRaiseOnPropertyChanged
    {
        #region Private members

        /// <summary>
        /// Holds both directly declared and generated MenuItems; Reset detaches from this list
        /// because a Reset event carries no OldItems.
        /// </summary>
        private readonly List<MenuItem> menuItems = new List<MenuItem>();
        private bool hasItems;



        #endregion

        #region Constructors

        protected MenuBase() { }

        #endregion

        #region Private Methods

        /// <summary>
        /// updateSelf is false when called from OnItemsChanged, which runs Update once after the
        /// whole batch instead of once per item.
        /// </summary>
        private void AttachMenuItem(MenuItem menuItem, bool updateSelf)
        {
            menuItem.UpdateRole();

            menuItem.MenuItemParent = this;
            menuItem.RootParent = this;

            //add to member - called by both declarative added and programmatically added items
            menuItems.Add(menuItem);

            OnMenuItemAdded(menuItem);
            if (updateSelf) Update();
        }

        private void DetachMenuItem(MenuItem menuItem, bool updateSelf)
        {
            menuItem.UpdateRole();

            menuItem.MenuItemParent = null;
            menuItem.RootParent = null;

            menuItems.Remove(menuItem);

            OnMenuItemRemoved(menuItem);

            if (updateSelf) Update();
        }

        private void Update()
        {
            HasItems = this.Items.Count > 0;
        }

        #endregion

        #region Internal Methods

        protected internal virtual void OnMenuItemClick(MenuItem menuItem) { }

        #endregion

        #region Overridden Methods

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var menuItem = element as MenuItem;

            // Returns early when the element is the item itself, since OnItemsChanged already
            // handled that MenuItem, or when the container is not a MenuItem, such as a Separator.
            if (menuItem == item || menuItem == null) return;

            DetachMenuItem(menuItem, true);
        }

        /// <summary>
        /// Without an ItemTemplate the container is a new MenuItem; otherwise it is the template's
        /// root, which is only attached later if that root is a MenuItem.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            if (ItemTemplate == null)
                return new MenuItem();

            return ItemTemplate.LoadContent();
        }

        /// <summary>
        /// MenuItem and Separator entries in Items are shown as they are, with no generated
        /// container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MenuItem || item is Separator;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var menuItem in e.NewItems.OfType<MenuItem>())
                    {
                        AttachMenuItem(menuItem, false);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var menuItem in e.OldItems.OfType<MenuItem>())
                    {
                        DetachMenuItem(menuItem, false);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var menuItem in e.OldItems.OfType<MenuItem>())
                        DetachMenuItem(menuItem, false);
                    foreach (var menuItem in e.NewItems.OfType<MenuItem>())
                        AttachMenuItem(menuItem, false);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Iterates a copy because DetachMenuItem removes from menuItems, and changing
                    // a List while enumerating it throws.
                    foreach (var menuItem in menuItems.ToList())
                        DetachMenuItem(menuItem, false);

                    break;
            }

            // Runs for every action, including Move, which attaches and detaches nothing.
            Update();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var menuItem = element as MenuItem;

            // Same rule as in ClearContainerForItemOverride, so no MenuItem is attached twice.
            if ( menuItem == item ||menuItem == null) return;

            AttachMenuItem(menuItem, true);
        }

        #endregion

        #region Virtual Functions - Fire Events if needed

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // causing a null reference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnMenuItemAdded(MenuItem menuItem) { }

        protected virtual void OnMenuItemRemoved(MenuItem menuItem) { }

        #endregion

        #region Public HasItems property

        public bool HasItems
        {
            get { return hasItems; }

            private set
            {
                this.ChangeNotifiableProperty(ref hasItems, value);
            }
        }

        #endregion

        #region IMenuItemParent Members

        /// <summary>
        /// Only stored here; the code in this class never reads or assigns it.
        /// </summary>
        MenuItem IMenuItemParent.CurrentMenuItem
        {
            get;
            set;
        }

        IEnumerable<MenuItem> IMenuItemParent.ChildMenuItems
        {
            // AsEnumerable returns the same list, so callers see later attach and detach calls.
            get { return menuItems.AsEnumerable(); }
        }

        #endregion

        #region IRaiseOnPropertyChanged Members

        /// <summary>
        /// Forwards to the protected virtual method, so subclass overrides also see notifications
        /// raised for this instance through this interface.
        /// </summary>
        void IRaiseOnPropertyChanged.OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
