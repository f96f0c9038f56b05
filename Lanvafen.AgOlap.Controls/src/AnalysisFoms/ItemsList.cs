/*
 * Holds a list of ItemControl entries, each hosted in a ListBoxItem that is stored back in the
 * entry's Tag so it can be found again for removal. Remove events delete an entry and detach the
 * handlers; Filter events open a modal FilterBuilderControl. One builder is cached per entry, and
 * on OK its composite filter is copied into the entry's area wrapper. GetFilteredWrappers returns
 * those wrappers to the owning form. The border is set to 1 when an item is added and back to 0 on
 * removal.
 */
namespace Lanvafen.AgOlap.Controls.AnalysisFoms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Lanvafen.AgOlap.Controls.Buttons;
    using Lanvafen.AgOlap.Controls.List;
    using Lanvafen.AgOlap.Controls.MdxDesigner;
    using Lanvafen.AgOlap.Controls.MdxDesigner.Filters;
    using Lanvafen.Olap.Core.Metadata;
    using Lanvafen.Olap.Core.Wrappers;
    using garsaNex.Core.Extensions;
    using garsaNex.UI;
    using Localization = Lanvafen.AgOlap.Localization;

    internal class ItemsList : UserControl
    {
        private readonly LanvafenListBox _listBox;
        /// <summary>
        /// One filter builder per ItemControl, created the first time that item's filter is opened
        /// and reused on every later open. Entries are added only in ShowFilter.
        /// </summary>
        private readonly Dictionary<ItemControl, FilterBuilderControl> _filterCache = new Dictionary<ItemControl, FilterBuilderControl>();

        public ItemsList()
        {
            var content = new Grid();
            this._listBox = new LanvafenListBox { Background = new SolidColorBrush(Colors.Transparent), BorderThickness = new Thickness(0) };
            content.Children.Add(this._listBox);
            // Horizontal scrolling is turned off on the list box.
            ScrollViewer.SetHorizontalScrollBarVisibility(this._listBox, ScrollBarVisibility.Disabled);
            this.Content = content;
        }

        /// <summary>
        /// Both values are read every time a filter is opened: the connection when a builder is
        /// created, and CubeInfo.Name on each open.
        /// </summary>
        public void Initialize(string connection, CubeDefInfo cubeInfo)
        {
            this.CubeInfo = cubeInfo;
            this.Connection = connection;
        }

        public string Connection { get; set; }

        public CubeDefInfo CubeInfo { get; set; }

        /// <summary>
        /// Null when nothing is selected or the selected container does not hold an ItemControl.
        /// </summary>
        public ItemControl SelectedItem
        {
            get { return (this._listBox.SelectedItem as ListBoxItem) == null ? null : (this._listBox.SelectedItem as ListBoxItem).Content as ItemControl; }
        }

        /// <summary>
        /// Items whose filter was never opened have no FilteredItemControl and are left out. An
        /// empty list means none were filtered.
        /// </summary>
        public List<Filtered_AreaItemWrapper> GetFilteredWrappers()
        {
            return (from item in this.Items
                    where item.FilteredItemControl != null
                    select item.FilteredItemControl.FilteredWrapper).ToList();
        }

        /// <summary>
        /// Builds a new list on each read, so changing the returned list does not change the list
        /// box.
        /// </summary>
        public List<ItemControl> Items
        {
            get { return this._listBox.Items.Cast<ListBoxItem>().Select(listItem => listItem.Content).OfType<ItemControl>().ToList(); }
        }

        public void Clear()
        {
            // A snapshot is taken first because RemoveItem changes _listBox.Items, which cannot be
            // modified while it is being enumerated.
            var list = this._listBox.Items.Cast<ListBoxItem>().Select(listItem => listItem.Content).OfType<ItemControl>().ToList();
            foreach (ItemControl ic in list)
            {
                this.RemoveItem(ic);
            }
        }

        /// <summary>
        /// If the item was added before, the ListBoxItem kept in its Tag is reused; otherwise a new
        /// one is created. Tag links the item to its container for RemoveItem.
        /// </summary>
        public void AddItem(ItemControl item)
        {
            var listItem = item.Tag as ListBoxItem ?? new ListBoxItem();

            listItem.Content = item;
            item.Tag = listItem;

            item.Remove += this.ItemOnRemove;
            item.Filter += this.ItemOnFilter;

            this._listBox.Items.Add(listItem);

            // Shows the border once the list has at least one entry.
            this._listBox.BorderThickness = new Thickness(1);
        }

        private void ItemOnFilter(object sender, EventArgs eventArgs)
        {
            var ctrl = sender as ItemControl;
            if (ctrl != null)
            {
                this.ShowFilter(ctrl);
            }
        }

        private void ItemOnRemove(object sender, EventArgs eventArgs)
        {
            var ctrl = sender as ItemControl;
            if (ctrl != null)
            {
                this.RemoveItem(ctrl);
                // Handlers are detached after removal so a removed item no longer calls back into
                // this list.
                ctrl.Remove -= this.ItemOnRemove;
                ctrl.Filter -= this.ItemOnFilter;
            }

            if (this._listBox.Items.Count < 1)
            {
                this._listBox.BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// The container is found through Tag. An item that is null or was never added removes
        /// nothing, but the border is still reset.
        /// </summary>
        public void RemoveItem(ItemControl item)
        {
            if (item != null && item.Tag != null)
            {
                if (this._listBox.Items.Contains(item.Tag))
                {
                    this._listBox.Items.Remove(item.Tag);
                }
            }

            this._listBox.BorderThickness = new Thickness(0);
        }

        /// <summary>
        /// Each call builds a new area control and wrapper from the item's Info and assigns it to
        /// the item before the dialog result is known. The filter shown starts from that new
        /// wrapper's CompositeFilter.
        /// </summary>
        private void ShowFilter(ItemControl item)
        {
            Composite_FilterWrapper dimensionFilter = null;

            Hierarchy_AreaItemControl hierarchyAreaControl = null;
            Level_AreaItemControl levelAreaControl = null;

            // Info is expected to be a hierarchy or a level. For anything else, dimensionFilter
            // stays null and FilteredItemControl is left unchanged.
            var hInfo = item.Info as HierarchyInfo;
            var lInfo = item.Info as LevelInfo;

            if (hInfo != null)
            {
                hierarchyAreaControl = new Hierarchy_AreaItemControl(new Hierarchy_AreaItemWrapper(hInfo));
                item.FilteredItemControl = hierarchyAreaControl;
                dimensionFilter = hierarchyAreaControl.FilteredWrapper.CompositeFilter;
            }

            if (lInfo != null)
            {
                levelAreaControl = new Level_AreaItemControl(new Level_AreaItemWrapper(lInfo));
                item.FilteredItemControl = levelAreaControl;
                dimensionFilter = levelAreaControl.FilteredWrapper.CompositeFilter;
            }

            // For a hierarchy the start level stays an empty string. For a level, both names come
            // from the level, with the hierarchy name taken from its HierarchyUniqueName.
            var hierarchyUniqueName = string.Empty;
            var levelUniqueName = string.Empty;
            if (hierarchyAreaControl != null)
            {
                hierarchyUniqueName = hierarchyAreaControl.Hierarchy.UniqueName;
            }

            if (levelAreaControl != null)
            {
                levelUniqueName = levelAreaControl.Level.UniqueName;
                hierarchyUniqueName = levelAreaControl.Level.HierarchyUniqueName;
            }

            // Null is the fallback for an item that has no cached builder yet.
            var filterControl = this._filterCache.GetValueOrDefault(item, null);
            if (filterControl == null)
            {
                filterControl = new FilterBuilderControl();
                // Connection, hierarchy, start level and multi-select are set only when the
                // builder is created. A reused builder keeps the values from its first open.
                filterControl.InitFilter(this.CubeInfo, null);
                filterControl.ChoiceControl.Connection = this.Connection;
                filterControl.ChoiceControl.HierarchyUniqueName = hierarchyUniqueName;
                filterControl.ChoiceControl.StartLevelUniqueName = levelUniqueName;
                filterControl.ChoiceControl.MultiSelect = true;
                this._filterCache[item] = filterControl;
                filterControl.Tag = item;
            }

            // The cube name, filter mode and starting filter are applied again on every open,
            // including for a cached builder.
            filterControl.ChoiceControl.CubeName = this.CubeInfo.Name;
            filterControl.UseFilterControl = true;
            filterControl.Initialize(dimensionFilter);

            // The item goes in the window's Tag so OnFilterWindowClosed can find which entry the
            // filter belongs to.
            var newPopup = new FloatingWindow()
            {
                Tag = item,
                Title = Localization.FilterBuilder_Caption + "...",
                Buttons = CommonWindowButtons.OkCancelButtons,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Content = filterControl,
                Width = 650,
                Height = 500
            };
            var win = LanvafenWindowUtils.InitWindow(newPopup, this);
            // Detached again inside the handler, so each window calls it once.
            win.Closed += this.OnFilterWindowClosed;
            win.ShowDialog();
        }

        private void OnFilterWindowClosed(object sender, System.EventArgs e)
        {
            var wnd = (FloatingWindow)sender;
            wnd.Closed -= this.OnFilterWindowClosed;
            var fc = (FilterBuilderControl)wnd.Content;
            // Detached on OK and on cancel, so the cached builder can be hosted by the next filter
            // window, since an element can have only one parent.
            wnd.Content = null;
            // A null DialogResult counts as not OK, so closing the window without a button
            // discards the edit.
            if (wnd.DialogResult.GetValueOrDefault() != true)
            {
                return;
            }

            var filterItem = wnd.Tag as ItemControl;
            if (filterItem == null)
            {
                return;
            }

            var ic = filterItem.FilteredItemControl;
            if (ic == null)
            {
                return;
            }

            // The builder's composite filter replaces the wrapper's filter, and Refresh then
            // updates the area control from it.
            if (ic.FilteredWrapper != null)
            {
                ic.FilteredWrapper.CompositeFilter = fc.CompositeFilter;
            }

            ic.Refresh();
        }
    }
}
