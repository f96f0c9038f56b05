/*
 * Lets the user choose, from a tree of the cube's dimensions and hierarchies, a hierarchy to drill
 * a pivot-grid member down by. The control sits inside a "drill down by" submenu that the
 * constructor adds to both the row and the column member context menus. Opening the submenu moves
 * the control into it, records the clicked member's hierarchy, hides hierarchies already on the
 * row or column axis, and limits the tree to dimensions of the measures in the data area. A
 * debounced search box filters and expands the tree, and selecting an item sets the target
 * hierarchy that drives the button. Clicking the button raises DrillDownByExecuted, handled here,
 * which either runs a plain drill-down or rebuilds the row/column and filter areas, adds an expand
 * action to the query transform and refreshes; closing the submenu resets everything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.MdxDesigner;
using Lanvafen.AgOlap.Controls.PivotGrid.Controls;
using Lanvafen.AgOlap.Controls.PivotGrid.Layouts;
using Lanvafen.Olap.Core;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Utils;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Olap.Mdx;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Theming;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using HierarchyInfo = Lanvafen.Olap.Core.Metadata.HierarchyInfo;
using MemberInfo = Lanvafen.Olap.Core.Data.MemberInfo;
using MemberType=Lanvafen.Olap.Mdx.MemberType;
using TreeView = System.Windows.Controls.TreeView;
using TreeViewItem = System.Windows.Controls.TreeViewItem;
using UserControl = System.Windows.Controls.UserControl;
using UIHelper = garsaNex.XamlCore.UIHelper;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls
{
    using UIContextMenu = garsaNex.UI.Controls.ContextMenu;

    /// <summary>
    /// One instance serves both context menus; the mentor supplies the pivot grid, the area
    /// containers, history scopes, area item changes and refresh.
    /// </summary>
    internal class DrillByControl : UserControl
    {
        #region Fields

        private readonly BarMenuItem _columnsDrillByMenuItem;
        private readonly Button _drillByButton;
        private readonly DrillByTreeView _drillByTreeView;
        private readonly TextBlockEx _drillDownAction;
        private readonly TextBlockEx _drillDownHierarchy;
        private readonly IDrillDownByMentor _mentor;
        private readonly BarMenuItem _rowsDrillByMenuItem;
        private readonly SearchBox _searchBox;

        /// <summary>
        /// Dimensions of the measure groups used by the data-area measures; an empty set means no
        /// restriction, and CanShowItem and ApplySearchFilter then allow every dimension.
        /// </summary>
        private readonly HashSet<DimensionInfo> _currentDimensions = new HashSet<DimensionInfo>();
        /// <summary>
        /// Maps each hierarchy of the current cube to its owning dimension; rebuilt whenever
        /// CubeDefInfo is set and used for the dimension check on hierarchy items.
        /// </summary>
        private readonly Dictionary<HierarchyInfo, DimensionInfo> _hierarchyDictionary = new Dictionary<HierarchyInfo, DimensionInfo>();
        /// <summary>
        /// Tree item per metadata object, filled through InitializeInfoBase as the builder creates
        /// items.
        /// </summary>
        private readonly Dictionary<InfoBase, OlapTreeViewItem> _itemsDictionary = new Dictionary<InfoBase, OlapTreeViewItem>();
        /// <summary>
        /// Unique names of hierarchies already placed on the row or column axis, other than the
        /// clicked member's own hierarchy; CanShowItem hides these.
        /// </summary>
        private readonly HashSet<string> _hiddenHierarchies = new HashSet<string>();

        /// <summary>
        /// Pending delayed search pass, replaced on every search text change.
        /// </summary>
        private IDisposable _delayApplySearchFilter;
        private HierarchyInfo _drillDownByHierarchy;
        /// <summary>
        /// Set only for the duration of Reset; ApplySearchFilter returns at once while it is true.
        /// </summary>
        private bool _suspendFilter;

        #endregion

        public DrillByControl(IDrillDownByMentor mentor)
        {
            _mentor = mentor;
            Grid rootGrid = new Grid();
            // Columns split 2.5 : 1.5 of the width, so at the default 400 the tree side gets 2.5 /
            // 4 = 62.5%, about 250 px, and the button side about 150 px.
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition
                                               {
                                                   Width = new GridLength(2.5, GridUnitType.Star)
                                               });
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition
                                               {
                                                   Width = new GridLength(1.5, GridUnitType.Star)
                                               });
            Width = 400;
            Height = 300;

            // The tree view keeps a reference to this control so its builder can route new items
            // back to InitializeInfoBase.
            _drillByTreeView = new DrillByTreeView(this){BorderThickness = new Thickness(0)};

            _drillDownAction = new TextBlockEx();
            _drillDownHierarchy = new TextBlockEx
            {
                TextTrimming = TextTrimmingEx.CharacterEllipsis
            };
            ThemeManager.AssignThemeResource(_drillDownAction, ForegroundProperty, ThemeKeyword.MenuItem);
            ThemeManager.AssignThemeResource(_drillDownHierarchy, ForegroundProperty, ThemeKeyword.MenuItem);

            // The button shows the action text next to the target hierarchy caption;
            // UpdateDrillDownButton decides which parts are visible.
            _drillByButton = new Button
            {
                Content = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Children =
                        {
                            _drillDownAction,
                            _drillDownHierarchy
                        } 
                },
                MinWidth = 100,
                MinHeight = 60,
                Margin = new Thickness(5),
                VerticalAlignment = VerticalAlignment.Top
            };
            {
                Grid gridLeft = new Grid();
                gridLeft.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                gridLeft.RowDefinitions.Add(new RowDefinition());
                _searchBox = new SearchBox {Margin = new Thickness(4), WatermarkText = Localization.SearchBox_Filter};
                _searchBox.ActualSearchTextChanged += SearchBoxOnActualSearchTextChanged;
                gridLeft.Children.Add(_searchBox);
                gridLeft.Children.Add(_drillByTreeView);
                Grid.SetRow(_searchBox, 0);
                Grid.SetRow(_drillByTreeView, 1);

              
                // Nothing is selected yet, so DrillDownByHierarchy is null and the button starts
                // transparent and disabled.
                UpdateDrillDownButton();
                _drillByButton.Click += DrillByButtonOnClick;
              

                Grid.SetColumn(gridLeft, 0);
                Grid.SetColumn(_drillByButton, 1);
                rootGrid.Children.Add(gridLeft);
                rootGrid.Children.Add(_drillByButton);
                // Two separate menu items are needed because each context menu owns its own item;
                // both start collapsed until UpdateMenuItemVisibility runs on menu opening.
                _rowsDrillByMenuItem = new BarMenuItem
                {
                    Header = Localization.PivotDesigner_DrillDownBy,
                    Visibility = Visibility.Collapsed
                };
                _columnsDrillByMenuItem = new BarMenuItem
                {
                    Header = Localization.PivotDesigner_DrillDownBy,
                    Visibility = Visibility.Collapsed
                };
                ThemeManager.AssignThemeResource(_rowsDrillByMenuItem, ForegroundProperty, ThemeKeyword.MenuItem);
                ThemeManager.AssignThemeResource(_columnsDrillByMenuItem, ForegroundProperty, ThemeKeyword.MenuItem);
                _rowsDrillByMenuItem.SubMenuOpened += OnDrillBySubMenuOpened;
                _columnsDrillByMenuItem.SubMenuOpened += OnDrillBySubMenuOpened;
                _rowsDrillByMenuItem.SubMenuClosed += OnDrillBySubMenuClosed;
                _columnsDrillByMenuItem.SubMenuClosed += OnDrillBySubMenuClosed;

                // The control subscribes to its own event, so a button click reaches
                // OnDrillDownByExecuted as well as any outside subscriber.
                DrillDownByExecuted += OnDrillDownByExecuted;

                // Puts the item right after the first MenuItem tagged AddWithDetails, or at the
                // end if none is found; with that item at index 3 the new item lands at index 4.
                Action<UIContextMenu, BarMenuItem> replace =
                    (menu, item) =>
                        {
                            for (int i = 0; i < menu.Items.Count; i++)
                            {
                                MenuItem menuItem = menu.Items[i] as MenuItem;
                                if (menuItem != null && Equals(menuItem.Tag, MemberActionType.AddWithDetails))
                                {
                                    menu.Items.Insert(i + 1, item);
                                    return;

                                }
                            }
                            menu.Items.Add(item);
                        };


                // Both menus refresh visibility and enabled state each time they open, since the
                // cube, the mentor's permission and the clicked member can change between
                // openings.
                PivotGrid.Columns_ContextMenu.Opening += OnContextMenuOpening;
                PivotGrid.Rows_ContextMenu.Opening += OnContextMenuOpening;

                replace(PivotGrid.Columns_ContextMenu, _columnsDrillByMenuItem);
                replace(PivotGrid.Rows_ContextMenu, _rowsDrillByMenuItem);
                
                Content = rootGrid;
            }
        }

        #region Event Handlers
        /// <summary>
        /// The sender is the opening context menu, whose Tag holds the clicked member control.
        /// </summary>
        private void OnContextMenuOpening(object sender, CancelEventArgs cancelEventArgs)
        {
            UpdateMenuItemVisibility();
            UpdateMenuItemIsEnabled((UIContextMenu)sender);
        }
        #endregion
        #region Instance Properties

        public CubeDefInfo CubeDefInfo
        {
            get { return _drillByTreeView.CubeDefInfo; }
            // Rebuilds the tree first, then rebuilds the hierarchy-to-dimension map used by
            // CanShowItem and ApplySearchFilter.
            set
            {
                _drillByTreeView.CubeDefInfo = value;
                _hierarchyDictionary.Clear();
                _itemsDictionary.Clear();
                if (value != null)
                {
                    foreach (DimensionInfo dimensionInfo in value.Dimensions)
                    {
                        foreach (HierarchyInfo hierarchyInfo in dimensionInfo.Hierarchies)
                        {
                            _hierarchyDictionary[hierarchyInfo] = dimensionInfo;
                        }
                    }
                }
                UpdateMenuItemVisibility();
            }
        }

        private void UpdateMenuItemVisibility()
        {
            // Hidden when no cube is loaded or when the mentor reports drill-down-by is not
            // allowed.
            var visibility = CubeDefInfo == null || !_mentor.CanDrillDownBy ? Visibility.Collapsed : Visibility.Visible;
            _rowsDrillByMenuItem.Visibility = visibility;
            _columnsDrillByMenuItem.Visibility = visibility;
        }

        private void UpdateMenuItemIsEnabled(UIContextMenu menu)
        {
            // The menu Tag must be the MemberControl of the clicked member; any other value makes
            // the cast throw.
            MemberControl memberControl = (MemberControl) menu.Tag;
            string hierarchyUniqueName = memberControl.Member.HierarchyUniqueName;
            // Measures cannot be drilled by another hierarchy, so both items are disabled for a
            // measure member.
            _rowsDrillByMenuItem.IsEnabled = _columnsDrillByMenuItem.IsEnabled = !OlapHelper.IsMeasure(hierarchyUniqueName);
        }

        /// <summary>
        /// Hierarchy of the clicked member, set when the submenu opens; when it equals
        /// DrillDownByHierarchy, a plain drill-down is performed instead of drill-down-by.
        /// </summary>
        public HierarchyInfo CurrentHierarchy { get; set; }

        public HierarchyInfo DrillDownByHierarchy
        {
            get { return _drillDownByHierarchy; }
            set
            {
                // Every change of the target refreshes the button's visibility, enabled state and
                // text.
                _drillDownByHierarchy = value;
                UpdateDrillDownButton();
            }
        }

        private PivotGridControl PivotGrid
        {
            get { return _mentor.PivotGrid; }
        }

        private UpdateablePivotGridControl UpdateablePivotGrid
        {
            get { return _mentor.UpdateablePivotGrid; }
        }

        public PivotAreaContainer FilterAreaContainer
        {
            get { return _mentor.FilterAreaContainer; }
        }

        public PivotAreaContainer RowAreaContainer
        {
            get { return _mentor.RowAreaContainer; }
        }

        public PivotAreaContainer ColumnAreaContainer
        {
            get { return _mentor.ColumnAreaContainer; }
        }

        public PivotAreaContainer DataAreaContainer
        {
            get { return _mentor.DataAreaContainer; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// The previous pending call goes to DisposeExchange and a new 350 ms delayed call takes
        /// its place, so filtering is driven by the text as it stands after the pause.
        /// </summary>
        private void SearchBoxOnActualSearchTextChanged(object sender, EventArgs eventArgs)
        {
            _delayApplySearchFilter = _delayApplySearchFilter.DisposeExchange(TimerUtil.DelayedExecute(TimeSpan.FromMilliseconds(350), ApplySearchFilter));
        }

        /// <summary>
        /// Rules apply in order: a hidden hierarchy is refused; a dimension with no showable
        /// hierarchy is refused; with no dimension restriction everything else is shown; otherwise
        /// a dimension must be in the restriction set, a hierarchy's owning dimension must be, and
        /// any other info kind passes. Example: restriction {Date}, hierarchy Product.Color gives
        /// false because its dimension Product is not in the set.
        /// </summary>
        private bool CanShowItem(Lanvafen.Olap.Core.Metadata.InfoBase infoBase)
        {
            HierarchyInfo hierarchyInfo = infoBase as HierarchyInfo;
            if (hierarchyInfo != null && _hiddenHierarchies.Contains(hierarchyInfo.UniqueName))
            {
                return false;
            }
            DimensionInfo dimensionInfo = infoBase as DimensionInfo;
            if (dimensionInfo != null && !dimensionInfo.Hierarchies.Any(CanShowItem))
            {
                return false;
            }
            if (!_currentDimensions.Any())
            {
                return true;
            }
            if (dimensionInfo != null)
            {
                return _currentDimensions.Contains(dimensionInfo);
            }
            // The dictionary indexer needs every hierarchy of the tree to come from the current
            // CubeDefInfo, since the map holds only those.
            return hierarchyInfo == null || _currentDimensions.Contains(_hierarchyDictionary[hierarchyInfo]);
        }

        private bool CanShowItem(OlapTreeViewItem item)
        {
            // Items without metadata are always allowed.
            return item.Info == null || CanShowItem(item.Info);
        }

        /// <summary>
        /// Resets the tree, then loads the allowed top-level items, hides every allowed item, and
        /// shows back the items whose caption contains the search text together with their
        /// ancestors, expanded.
        /// </summary>
        private void ApplySearchFilter()
        {
            if (_suspendFilter) return;
            Action action = () => _searchBox.Focus();
            Dispatcher.BeginInvoke(action);

            String searchString = _searchBox.ActualSearchText;
            // Resetting first restores visibility from CanShowItem and collapses the tree, so a
            // blank search leaves the tree in its unfiltered state.
            ResetItems();
            if (String.IsNullOrWhiteSpace(searchString))
            {
                return;
            }
            // Case-insensitive substring match; a null caption never matches.
            Func<string, bool> show = s => !s.IsNull() && s.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) != -1;
            var visibleDimensions = new HashSet<DimensionInfo>();
            foreach (KeyValuePair<HierarchyInfo, DimensionInfo> keyValuePair in _hierarchyDictionary)
            {
                HierarchyInfo hierarchyInfo = keyValuePair.Key;
                DimensionInfo dimensionInfo = keyValuePair.Value;
                if (_currentDimensions.Any() && !_currentDimensions.Contains(dimensionInfo))
                {
                    continue;
                }
                if (show(dimensionInfo.Caption) || show(hierarchyInfo.Caption))
                {
                    visibleDimensions.Add(dimensionInfo);
                }
                visibleDimensions.Add(dimensionInfo);
            }
            bool IsVisibleDimension(OlapTreeViewItem i)
            {
                return visibleDimensions.Contains<InfoBase>(i.Info);
            }
            // Top-level items are loaded before searching because EnumerateItems only sees
            // children that already exist.
            var itemsToLoad = _drillByTreeView.Items.Cast<OlapTreeViewItem>().Where(CanShowItem).Where(IsVisibleDimension);
            foreach (var item in itemsToLoad)
            {
                CubeBrowserBuilder.EnsureLoaded(item);
            }
            // Only allowed items are hidden here, and ShowItem below re-shows only allowed ones,
            // so disallowed items keep their reset visibility.
            var itemsToHide = EnumerateItems().Where(CanShowItem);
            foreach (OlapTreeViewItem item in itemsToHide)
            {
                item.Hide();
            }

            HashSet<OlapTreeViewItem> processedItems = new HashSet<OlapTreeViewItem>();
            bool showItem(OlapTreeViewItem i)
            {
                return show(i.Caption);
            }
            var matchedItems = EnumerateItems().Where(CanShowItem).Where(showItem);
            foreach (OlapTreeViewItem keyValuePair in matchedItems)
            {
                ShowItem(keyValuePair);
                // Collects every OlapTreeViewItem between the match and the tree view, so each
                // match ends up reachable through expanded, visible parents.
                processedItems.AddRange(UIHelper.VisualAncestors(keyValuePair).TakeWhile(parent => !ReferenceEquals(parent, _drillByTreeView)).OfType<OlapTreeViewItem>());
            }
            foreach (OlapTreeViewItem item in processedItems)
            {
                ShowItem(item);
                // Expanding fires OlapTreeViewItemOnExpanded, which loads the item's children and
                // hides those CanShowItem refuses.
                item.IsExpanded = true;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for an item CanShowItem refuses, so callers must filter
        /// with CanShowItem first.
        /// </summary>
        private void ShowItem(OlapTreeViewItem item)
        {
            if (!CanShowItem(item))
            {
                throw new InvalidOperationException();
            }
            item.Show();
        }

        /// <summary>
        /// Breadth-first walk using a queue; items without Info are not yielded but their children
        /// are still visited. Children are read only after the yield returns, so children loaded by
        /// the caller during that step are included.
        /// </summary>
        private IEnumerable<OlapTreeViewItem> EnumerateItems(ItemCollection items)
        {
            var stack = new Queue<OlapTreeViewItem>(items.Cast<OlapTreeViewItem>());
            while (stack.Count > 0)
            {
                OlapTreeViewItem currentItem = stack.Dequeue();
                if (currentItem.Info != null)
                {
                    yield return currentItem;
                }
                foreach (OlapTreeViewItem childrenItem in currentItem.Items)
                {
                    stack.Enqueue(childrenItem);
                }
            }
        }

        private IEnumerable<OlapTreeViewItem> EnumerateItems(TreeViewItem item)
        {
            return EnumerateItems(item.Items);
        }

        private IEnumerable<OlapTreeViewItem> EnumerateItems()
        {
            return EnumerateItems(_drillByTreeView.Items);
        }

        /// <summary>
        /// Closing the submenu clears the selection, search text and all restrictions.
        /// </summary>
        private void OnDrillBySubMenuClosed(object sender, EventArgs e)
        {
            Reset();
        }

        /// <summary>
        /// Moves this control into the opened item, stores the menu in Tag for
        /// OnDrillDownByExecuted, then rebuilds the hidden hierarchies and dimension restriction
        /// before selecting the clicked hierarchy.
        /// </summary>
        private void OnDrillBySubMenuOpened(object sender, EventArgs e)
        {
            // Both contents are cleared first because a WPF element can have only one parent, and
            // this control may still sit in the other menu item.
            _rowsDrillByMenuItem.Content = null;
            _columnsDrillByMenuItem.Content = null;
            var menuItem = (BarMenuItem)sender;
            menuItem.Content = this;
            Tag = menuItem.Menu;
            MemberControl memberControl = (MemberControl)menuItem.Menu.Tag;
            string hierarchyUniqueName = memberControl.Member.HierarchyUniqueName;
            CurrentHierarchy = CubeDefInfo.GetHierarchy(hierarchyUniqueName);
            _hiddenHierarchies.Clear();
          
            // Every hierarchy on the row or column axis is hidden except the clicked member's, so
            // the user can drill by it (plain drill-down) or by a hierarchy not yet on an axis.
            foreach (var uniqueName in RowAreaContainer.Items.OfType<Hierarchy_AreaItemControl>().Concat(
                ColumnAreaContainer.Items.OfType<Hierarchy_AreaItemControl>()).Select(c => c.Hierarchy.UniqueName))
            {
                if (hierarchyUniqueName != uniqueName)
                {
                    _hiddenHierarchies.Add(uniqueName);
                }
            }
            FilterMeasureGroups(_mentor.DataAreaContainer.Items.OfType<Measure_AreaItemControl>().Select(c => c.Measure.UniqueName).ToList());
            // Expands its dimension and selects its item if visible; the Selected handler then
            // sets DrillDownByHierarchy to it, giving the plain drill-down button text.
            SelectHierarchy(CurrentHierarchy);
        }

        private void UpdateDrillDownButton()
        {
            // With no target the button is both transparent and disabled rather than removed, so
            // the layout keeps its space.
            _drillByButton.Opacity = DrillDownByHierarchy == null ? 0 : 1;
            _drillByButton.IsEnabled = DrillDownByHierarchy != null;

            // Equal hierarchies (including both null) show the plain drill-down text with no
            // caption; otherwise the target caption is shown next to the drill-down-by text.
            if (CurrentHierarchy == DrillDownByHierarchy)
            {
                _drillDownAction.Text = Localization.DrillByControl_DrillDownButton;
                _drillDownHierarchy.Hide();
            }
            else if (DrillDownByHierarchy != null)
            {
                _drillDownAction.Text = Localization.DrillByControl_DrillDownByButton;
                _drillDownHierarchy.Text = DrillDownByHierarchy.Caption;
                _drillDownHierarchy.Show();
            }
        }

        private void OnDrillDownByExecuted(object sender, EventArgs eventArgs)
        {
            // Tag holds the menu stored by OnDrillBySubMenuOpened; its Tag gives the clicked
            // member, and a RowMemberControl means the row area.
            UIContextMenu menu = (UIContextMenu) Tag;
            MemberControl memberControl = (MemberControl) menu.Tag;
            AreaType areaType = memberControl is RowMemberControl ? AreaType.Row : AreaType.Column;
            // Both hierarchies are copied to locals before the menu closes, so the drill-down uses
            // the values chosen even if closing leads to Reset clearing them.
            HierarchyInfo currentHierarchy = CurrentHierarchy;
            HierarchyInfo drillDownByHierarchy = DrillDownByHierarchy;
            menu.IsOpen = false;
            PerformMemberDrillDownBy(areaType, memberControl.Member, currentHierarchy, drillDownByHierarchy);
        }

        #region Static Methods

        /// <summary>
        /// Wraps the hierarchy with a member filter over the given members and marks the composite
        /// filter as used.
        /// </summary>
        internal static Hierarchy_AreaItemWrapper BuildFilteredHierarchyAreaItem(HierarchyInfo hierarchy, List<MemberInfo> members)
        {
            Members_FilterWrapper memberFilter = BuildMemberFilter(members);
            Hierarchy_AreaItemWrapper filteredItem = new Hierarchy_AreaItemWrapper(hierarchy);
            filteredItem.CompositeFilter.MembersFilter = memberFilter;
            filteredItem.CompositeFilter.IsUsed = true;
            return filteredItem;
        }

        /// <summary>
        /// Same as the hierarchy variant, but the filter is attached to a single level.
        /// </summary>
        internal static Level_AreaItemWrapper BuildFilteredLevelAreaItem(LevelInfo level, List<MemberInfo> members)
        {
            Members_FilterWrapper memberFilter = BuildMemberFilter(members);
            Level_AreaItemWrapper filteredItem = new Level_AreaItemWrapper(level);
            filteredItem.CompositeFilter.MembersFilter = memberFilter;
            filteredItem.CompositeFilter.IsUsed = true;
            return filteredItem;
        }

        /// <summary>
        /// Marks each member Selected and sets FilterSet to an MDX set literal of their unique
        /// names; members "[X].[a]" and "[X].[b]" give "{[X].[a], [X].[b]}", and an empty list
        /// gives "{}".
        /// </summary>
        private static Members_FilterWrapper BuildMemberFilter(List<MemberInfo> members)
        {
            Members_FilterWrapper memberFilter = new Members_FilterWrapper();
            foreach (MemberInfo memberInfo in members)
            {
                MemberChoiceSettings memberChoice = new MemberChoiceSettings(
                    new MemberData {Caption = memberInfo.Caption, UniqueName = memberInfo.UniqueName, HierarchyUniqueName = memberInfo.HierarchyUniqueName},
                    SelectStates.Selected);
                memberFilter.SelectedInfo.Add(memberChoice);
            }
            memberFilter.FilterSet = "{" + string.Join(", ", members.Select(m => m.UniqueName)) + "}";
            memberFilter.IsUsed = true;
            return memberFilter;
        }


        #endregion

        private void RemoveExistingHierarchies(PivotAreaContainer pivotAreaContainer, string hierarchy)
        {
            // The matches are copied with ToList before removal so the container is not changed
            // while being enumerated.
            foreach (FilteredItemControl filteredItemControl in
                pivotAreaContainer.Items.OfType<FilteredItemControl>().Where(i => i.GetHierarchyUniqueName() == hierarchy).ToList())
            {
                _mentor.RemoveAreaItem(pivotAreaContainer, filteredItemControl);
            }
        }

        /// <summary>
        /// A same-hierarchy request becomes a plain drill-down on the axis; otherwise the target
        /// hierarchy is put first on the member's axis and each ancestor of the member becomes a
        /// filter, all inside one history scope, before an expand action is added to the query
        /// transform and the grid refreshes.
        /// </summary>
        private void PerformMemberDrillDownBy(AreaType areaType, MemberInfo memberInfo, HierarchyInfo currentHierarchy, HierarchyInfo drillDownByHierarchy)
        {
            AxisType axis = areaType.GetAxisType();
            if (currentHierarchy == drillDownByHierarchy)
            {
                UpdateablePivotGrid.ExecuteDrillDown(memberInfo, axis);
            }
            else
            {
                // With a rotated grid, row members sit in the column area and vice versa, so both
                // the area and the axis are flipped.
                if (_mentor.PivotGrid.AxisIsRotated)
                {
                    areaType = areaType.Flip();
                    axis = axis.Flip();
                }
                PivotAreaContainer containerForNewItem = areaType == AreaType.Column ? ColumnAreaContainer : RowAreaContainer;
                // The snapshot is taken before removal so the ancestor loop below can still find
                // which level each hierarchy used.
                List<FilteredItemControl> filteredItems = containerForNewItem.Items.OfType<FilteredItemControl>().ToList();
                // All area changes below happen inside the mentor's history scope, which is
                // disposed before Refresh runs.
                using (_mentor.EnterHistoryChange())
                {
                    foreach (FilteredItemControl filteredItemControl in filteredItems)
                    {
                        _mentor.RemoveAreaItem(containerForNewItem, filteredItemControl);
                    }

                    RemoveExistingHierarchies(containerForNewItem, drillDownByHierarchy.UniqueName);
                    // The remaining items are removed and re-added after the new item, so the
                    // target hierarchy becomes first; [A, B] becomes [target, A, B].
                    List<AreaItemControl> existingItems = containerForNewItem.Items.ToList();
                    foreach (AreaItemControl areaItemControl in existingItems)
                    {
                        _mentor.RemoveAreaItem(containerForNewItem, areaItemControl);
                    }
                    _mentor.AddAreaItem(containerForNewItem,
                                        new Hierarchy_AreaItemControl(new Hierarchy_AreaItemWrapper(drillDownByHierarchy)));
                    foreach (AreaItemControl areaItemControl in existingItems)
                    {
                        _mentor.AddAreaItem(containerForNewItem, areaItemControl);
                    }
                    HashSet<string> processedAncestorsHierarchy = new HashSet<string>();
                    // HashSet.Add returns false for a hierarchy already seen, so only the first
                    // ancestor returned for each hierarchy is turned into a filter.
                    foreach (MemberInfo ancestor in memberInfo.GetAncestors().Where(mi => processedAncestorsHierarchy.Add(mi.HierarchyUniqueName)))
                    {
                        // SingleOrDefault throws if two filtered items share the ancestor's
                        // hierarchy; a non-level item gives null and counts as no level in use.
                        Level_AreaItemControl areaItemControl = filteredItems.SingleOrDefault(i => i.GetHierarchyUniqueName() == ancestor.HierarchyUniqueName) as Level_AreaItemControl;
                        bool levelIsUsed = areaItemControl!=null;
                        LevelInfo levelForOtherHierarchy = null;
                        HierarchyInfo hierarchyInfo = CubeDefInfo.GetHierarchy(ancestor.HierarchyUniqueName);
                        if (hierarchyInfo != null)
                        {
                            if (levelIsUsed)
                            {
                                levelForOtherHierarchy = hierarchyInfo.GetLevel(areaItemControl.Level.UniqueName);
                            }
                            // When the ancestor's hierarchy was placed by level, that level is
                            // looked up in the hierarchy and the filter is skipped if it is not
                            // found; otherwise the whole hierarchy is filtered to the ancestor.
                            if (!levelIsUsed || levelForOtherHierarchy != null)
                            {
                                RemoveExistingHierarchies(FilterAreaContainer, ancestor.HierarchyUniqueName);
                                var filteredMembers = new List<MemberInfo> {ancestor};
                                if (levelIsUsed)
                                {
                                    _mentor.AddAreaItem(FilterAreaContainer,
                                                        new Level_AreaItemControl(BuildFilteredLevelAreaItem(levelForOtherHierarchy, filteredMembers)));
                                }
                                else
                                {
                                    _mentor.AddAreaItem(FilterAreaContainer, 
                                                        new Hierarchy_AreaItemControl(BuildFilteredHierarchyAreaItem(hierarchyInfo, filteredMembers)));
                                }
                            }
                        }
                    }
                    // The transform is cloned, extended and assigned back, so the mentor receives
                    // a new transform object with the expand action.
                    QueryTransform queryTransform = _mentor.QueryTransform.Clone();
                    // The expand starts from the target hierarchy's default member at the clicked
                    // member's level name and depth, with no child actions.
                    queryTransform.AddAction(
                        new MemberActionExpand(new ActionMemberInfo(axis, drillDownByHierarchy.DefaultMember, drillDownByHierarchy.UniqueName, memberInfo.LevelName, memberInfo.LevelDepth, Enumerable.Empty<ActionMemberInfo>())));
                    _mentor.QueryTransform = queryTransform;
                }
                _mentor.Refresh();
            }
        }

        #endregion
        #region Event Handlers
        private void DrillByButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list.
            EventHandler drillDownByExecuted = DrillDownByExecuted;
            if (drillDownByExecuted != null) drillDownByExecuted(this, EventArgs.Empty);
        }

        #endregion
        #region Events

        public event EventHandler DrillDownByExecuted;
        #endregion

        #region Private OlapTreeViewItem Class

        /// <summary>
        /// Tree item carrying the metadata object and caption set by the builder; ToString returns
        /// the caption.
        /// </summary>
        private class OlapTreeViewItem : TreeViewItem
        {
            public OlapTreeViewItem()
            {
                this.EnableThemeStyle();
            }
            public InfoBase Info { get; set; }
            public string Caption { get; set; }

            public override string ToString()
            {
                return Caption;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Order matters: the flag blocks filter passes, the target is cleared so the button hides,
        /// and the restrictions are cleared before ResetItems so every item is shown again.
        /// </summary>
        public void Reset()
        {
            _suspendFilter = true;
            DrillDownByHierarchy = null;
            _searchBox.SearchText = String.Empty;
            _currentDimensions.Clear();
            _hiddenHierarchies.Clear();
            ResetItems();
            _suspendFilter = false;
        }

        /// <summary>
        /// Collapses every item, then sets each item's visibility from CanShowItem.
        /// </summary>
        private void ResetItems()
        {
            CollapseItems();
            foreach (OlapTreeViewItem item in EnumerateItems())
            {
                item.Visibility = CanShowItem(item).ToVisibility();
            }
        }

        private void CollapseItems()
        {
            foreach (OlapTreeViewItem item in EnumerateItems())
            {
                item.IsExpanded = false;
            }
        }

        public void SelectHierarchy(HierarchyInfo hierarchyInfo)
        {
            if (hierarchyInfo == null)
            {
                return;
            }
            // Single requires the hierarchy to belong to exactly one dimension of the current cube
            // and throws otherwise.
            DimensionInfo dimensionInfo = CubeDefInfo.Dimensions.Single(d => d.Hierarchies.Contains(hierarchyInfo));

            // Evaluated lazily, so hierarchy items loaded by expanding their dimension in this
            // loop are still reached and can be selected.
            IEnumerable<OlapTreeViewItem> visibleItems = EnumerateItems().Where(t => t.Visibility == Visibility.Visible);
            foreach (OlapTreeViewItem item in visibleItems)
            {
                if (ReferenceEquals(item.Info, dimensionInfo))
                {
                    item.IsExpanded = true;
                }
                else if (ReferenceEquals(item.Info, hierarchyInfo))
                {
                    item.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Turns the data-area measure names into the set of dimensions of their measure groups; a
        /// measure in group G whose dimensions are D1 and D2 gives {D1, D2}. An empty list yields
        /// an empty set, which removes the restriction.
        /// </summary>
        public void FilterMeasureGroups(List<string> measures)
        {
            HashSet<string> measureGroupNames = new HashSet<string>(
                    CubeDefInfo.Measures.Where(m => measures.Contains(m.UniqueName)).Select(m => m.MeasureGroup));
            _currentDimensions.Clear();
            _currentDimensions.AddRange(CubeDefInfo.MeasureGroups.Where(m => measureGroupNames.Contains(m.Name)).SelectMany(m => m.Dimensions).Select(CubeDefInfo.GetDimension));
            ResetItems();
        }
        #endregion

        #region Instance Methods

        /// <summary>
        /// Called by the builder for each created item, registering it and attaching selection and
        /// expansion handlers.
        /// </summary>
        private void InitializeInfoBase(OlapTreeViewItem item, InfoBase infoBase)
        {
            _itemsDictionary[infoBase] = item;
            item.Selected += OlapTreeViewItemOnSelected;
            item.Expanded += OlapTreeViewItemOnExpanded;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Loads the expanded item's children on demand and hides any that CanShowItem refuses, so
        /// lazy loading cannot bring back hidden hierarchies.
        /// </summary>
        private void OlapTreeViewItemOnExpanded(object sender, RoutedEventArgs routedEventArgs)
        {
            var treeViewItem = (OlapTreeViewItem)sender;
            CubeBrowserBuilder.EnsureLoaded(treeViewItem);
            foreach (OlapTreeViewItem item in EnumerateItems(treeViewItem).WhereNot(CanShowItem))
            {
                item.Hide();

            }
        }
        private void OlapTreeViewItemOnSelected(object sender, RoutedEventArgs routedEventArgs)
        {
            var treeViewItem = (OlapTreeViewItem)sender;
            var dimensionInfo = treeViewItem.Info as DimensionInfo;
            var hierarchyInfo = treeViewItem.Info as HierarchyInfo;
            if (dimensionInfo != null)
            {
                // A dimension picks its first hierarchy without a display folder, then by the
                // hierarchies' own ordering; a dimension with no hierarchies gives null and hides
                // the button.
                DrillDownByHierarchy = dimensionInfo.Hierarchies.OrderBy(h => String.IsNullOrEmpty(h.DisplayFolder) ? 0 : 1).ThenBy(h=>h).FirstOrDefault();
            }
            else if (hierarchyInfo != null)
            {
                DrillDownByHierarchy = hierarchyInfo;
            }
        }

        #endregion

        #region Private DrillByTreeView Class

        /// <summary>
        /// Tree view rebuilt from scratch on each CubeDefInfo assignment, with only dimensions and
        /// hierarchies built.
        /// </summary>
        private class DrillByTreeView : TreeView
        {
            private CubeDefInfo _cubeDefInfo;
            private readonly DrillByControl _drillByControl;

            public DrillByTreeView(DrillByControl drillByControl)
            {
                _drillByControl = drillByControl;
                this.EnableThemeStyle();
            }

            public CubeDefInfo CubeDefInfo
            {
                get { return _cubeDefInfo; }
                set
                       {
                _cubeDefInfo = value;
                // Items are cleared even when the new value is null, leaving an empty tree.
                Items.Clear();
                if (_cubeDefInfo == null)
                {
                    return;
                }
                CubeBrowserBuilder.Build(_cubeDefInfo, new TreeViewItemBrowserBuilderEx(_drillByControl, this), DataType.Dimension|DataType.Hierarchy);
            }
            }

            /// <summary>
            /// Builder that creates OlapTreeViewItem instances and copies their metadata and
            /// caption so the search and visibility rules can read them.
            /// </summary>
            private class TreeViewItemBrowserBuilderEx : TreeViewItemCubeBrowserBuilder
            {
                private readonly DrillByControl _drillByControl;

                public TreeViewItemBrowserBuilderEx(DrillByControl drillByControl, DrillByTreeView treeView)
                    : base(treeView)
                {
                    _drillByControl = drillByControl;

                }


                public override TreeViewItem CreateItem()
                {
                    return new OlapTreeViewItem();
                }

                /// <summary>
                /// The base initialization runs first, then Info is stored, so the control's
                /// handlers see a fully set up item.
                /// </summary>
                public override void InitializeInfoBase(TreeViewItem item, InfoBase infoBase)
                {
                    base.InitializeInfoBase(item, infoBase);
                    var olapTreeViewItem = (OlapTreeViewItem)item;
                    olapTreeViewItem.Info = infoBase;
                    _drillByControl.InitializeInfoBase(olapTreeViewItem, infoBase);
                }

                public override void InitializeItem(TreeViewItem item, string header, ImageSource icon)
                {
                    base.InitializeItem(item, header, icon);
                    var olapTreeViewItem = (OlapTreeViewItem)item;
                    // Caption keeps the header text used by the search filter and by ToString.
                    olapTreeViewItem.Caption = header;
                }
            }
        }

        #endregion

    }
}
