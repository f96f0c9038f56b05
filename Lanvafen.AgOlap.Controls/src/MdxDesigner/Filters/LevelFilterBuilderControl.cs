/*
 * Provides an editor for per-level filters on one hierarchy of an OLAP cube: each top-level tree
 * row picks the hierarchy or one of its levels, and under it holds at most one top filter and at
 * most one logical group, which may nest caption filters, value filters and further groups.
 * Callers call InitFilter with the cube, set HierarchyUniqueName, then call Initialize with saved
 * wrappers. InitFilterImpl builds the rows only once the template parts exist and the hierarchy
 * has been resolved, whichever of OnApplyTemplate and Initialize happens last. BuildFilter walks
 * the tree back into wrapper objects, and rows keep their level choices distinct by hiding values
 * that sibling rows already use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.XamlCore;
using garsaNex.XamlCore.CommandCore;
using garsaNex.XamlCore.Theming;
using garsaNex.XamlCore.XamlExtensions;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using garsaNex.UI.Controls.ToolBar;

namespace Lanvafen.AgOlap.Controls.MdxDesigner.Filters
{
    public class LevelFilterBuilderControl : Control
    {
        /// <summary>
        /// Template part that adds a new top-level row; it is disabled while no hierarchy is
        /// resolved or the row limit is reached.
        /// </summary>
        private ToolBarButton _addInfoButton;
        private CubeDefInfo _cubeInfo;
        /// <summary>
        /// Saved filter list passed to Initialize; InitFilterImpl rebuilds the rows from it each
        /// time it runs.
        /// </summary>
        private List<LevelFilter_FilterWrapper> _filter;
        /// <summary>
        /// Resolved from HierarchyUniqueName in Initialize; every top-level row reads its options
        /// from here.
        /// </summary>
        private HierarchyInfo _hierarchyInfo;
        private LanvafenTreeView _treeView;

        public LevelFilterBuilderControl()
        {
            // Keys the default style to this type, so the theme template must supply the
            // "treeView" and "addInfoButton" parts read in OnApplyTemplate.
            DefaultStyleKey = typeof(LevelFilterBuilderControl);
        }

        public string HierarchyUniqueName { get; set; }

        public string LevelUniqueName { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _treeView = (LanvafenTreeView)GetTemplateChild("treeView");
            _addInfoButton = (ToolBarButton)GetTemplateChild("addInfoButton");
            _addInfoButton.Click += AddInfoButtonOnClick;
            // If Initialize has already run, the rows are built now; otherwise InitFilterImpl
            // returns early and Initialize builds them later.
            InitFilterImpl();
        }
        
        /// <summary>
        /// Only stores the cube and does not rebuild anything, so it must be called before
        /// Initialize for the hierarchy to be resolved.
        /// </summary>
        internal void InitFilter(CubeDefInfo cubeInfo)
        {
            _cubeInfo = cubeInfo;
        }

        public void Initialize(List<LevelFilter_FilterWrapper> filter)
        {
            _filter = filter;

            // Without a cube the list is kept but the hierarchy is not looked up, so any earlier
            // _hierarchyInfo stays in place.
            if (_cubeInfo == null)
            {
                return;
            }

            // An empty or null name leaves the hierarchy null, and InitFilterImpl then shows no
            // rows and disables the add button.
            _hierarchyInfo = string.IsNullOrEmpty(HierarchyUniqueName)
                                 ? null
                                 : _cubeInfo.GetHierarchy(HierarchyUniqueName);

            InitFilterImpl();
        }

        /// <summary>
        /// Returns null before the template is applied; otherwise it returns one wrapper per
        /// top-level row in tree order, and Level is null for a row set to the hierarchy itself.
        /// </summary>
        public List<LevelFilter_FilterWrapper> BuildFilter()
        {
            if (_treeView == null)
            {
                return null;
            }

            return _treeView.Items.Cast<OlapInfoTreeViewItem>()
                .Select(olapInfoItem => olapInfoItem.BuildFilter())
                .ToList();
        }
        
        /// <summary>
        /// Collects the choice of every row; a row with no selection adds null to the set.
        /// </summary>
        private HashSet<InfoBase> GetSelectedInfo()
        {
            return new HashSet<InfoBase>(_treeView.Items.Cast<OlapInfoTreeViewItem>().Select(i => i.SelectedInfo));
        }

        /// <summary>
        /// Refreshes the add button first, then rebuilds each row's combo so that a value chosen in
        /// one row is not offered in the others.
        /// </summary>
        private void UpdateOlapInfoItems()
        {
            _addInfoButton.IsEnabled = CanAddOlapInfoItem();
            var selected = GetSelectedInfo();
            foreach (OlapInfoTreeViewItem item in _treeView.Items.Cast<OlapInfoTreeViewItem>())
            {
                item.UpdateItem(selected);
            }
        }

        /// <summary>
        /// Allows one row per level plus one for the hierarchy itself; for example, three levels
        /// allow at most four rows. It needs a non-null _hierarchyInfo.
        /// </summary>
        private bool CanAddOlapInfoItem()
        {
            return _treeView.Items.Count < _hierarchyInfo.Levels.Count + 1;
        }

        /// <summary>
        /// At least one top-level row is always kept.
        /// </summary>
        private bool CanRemoveOlapInfoItem()
        {
            return _treeView.Items.Count > 1;
        }

        private void InitFilterImpl()
        {
            if (_treeView == null || _addInfoButton == null)
            {
                return;
            }

            // Rows are cleared on every run, so calling Initialize again drops edits that were not
            // read with BuildFilter.
            _treeView.Items.Clear();

            if (_cubeInfo == null || _hierarchyInfo == null)
            {
                _addInfoButton.IsEnabled = false;
                return;
            }

            // Restores one row per saved wrapper. Init runs after construction so that the saved
            // level replaces the default the constructor picks; the refresh afterwards reconciles
            // all combos.
            if (_filter != null && _filter.Any())
            {
                foreach (var filterItem in _filter)
                {
                    var treeViewItem = new OlapInfoTreeViewItem(this, RemoveOlapInfoItem);
                    treeViewItem.Init(filterItem);
                    _treeView.Items.Add(treeViewItem);
                }

                UpdateOlapInfoItems();
                return;
            }

            // A null or empty list yields one default row.
            AddOlapInfoItem();
        }

        private void AddInfoButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            AddOlapInfoItem();
        }

        private void AddOlapInfoItem()
        {
            // At the limit no row is added, but the state is still refreshed.
            if (CanAddOlapInfoItem())
            {
                _treeView.Items.Add(new OlapInfoTreeViewItem(this, RemoveOlapInfoItem));
            }

            UpdateOlapInfoItems();
        }

        /// <summary>
        /// After removal the refresh makes the removed row's choice available to the remaining rows
        /// again.
        /// </summary>
        private void RemoveOlapInfoItem(OlapInfoTreeViewItem olapInfoTreeViewItem)
        {
            _treeView.Items.Remove(olapInfoTreeViewItem);
            UpdateOlapInfoItems();
        }

        /// <summary>
        /// Base for every tree row: keeps the owning control and sets shared padding, plus a
        /// transparent brush stored as the "Background_Selected" expando value.
        /// </summary>
        private abstract class LevelFilterTreeViewItem : TreeViewItem
        {
            protected LevelFilterTreeViewItem(LevelFilterBuilderControl levelFilterTree)
            {
                LevelFilterTree = levelFilterTree;
                Padding = new Thickness(4, 0, 0, 0);
                this.SetExpandoValue("Background_Selected",
                                     new System.Windows.Media.SolidColorBrush {Color = System.Windows.Media.Colors.Transparent});
            }

            protected LevelFilterBuilderControl LevelFilterTree { get; private set; }
        }

        /// <summary>
        /// Top-level row: a combo choosing the hierarchy or a level, an add menu for a top filter
        /// or a logical group, and a remove button.
        /// </summary>
        private class OlapInfoTreeViewItem : LevelFilterTreeViewItem
        {
            private readonly RelayCommand _addLogicalFilterCommand;
            private readonly RelayCommand _addTopFilterCommand;
            private readonly ComboBox _infoBaseCombo;
            /// <summary>
            /// Every option this row can offer: the hierarchy first, then the levels in their
            /// order. The combo only shows the subset that UpdateItem lets through.
            /// </summary>
            private readonly List<OlapComboBoxItem> _infoBaseComboItems = new List<OlapComboBoxItem>();
            private readonly RelayCommand _removeItemCommand;
            private InfoBase _selectedInfo;
            /// <summary>
            /// Re-entrancy guard shared by the SelectedInfo setter, the combo's selection handler
            /// and UpdateItem, so that programmatic combo changes do not cascade.
            /// </summary>
            private bool _skipUpdateCombo;

            public OlapInfoTreeViewItem(LevelFilterBuilderControl levelFilterTree, System.Action<OlapInfoTreeViewItem> removeItemAction)
                : base(levelFilterTree)
            {
                this.EnableThemeStyle();

                _infoBaseCombo = new ComboBox
                    {
                        MinWidth = 140,
                        VerticalContentAlignment = VerticalAlignment.Center
                    };

                // Reads the owner's hierarchy directly; rows are only created after InitFilterImpl
                // has checked that it is non-null.
                _infoBaseComboItems.Add(new OlapComboBoxItem(LevelFilterTree._hierarchyInfo));
                _infoBaseComboItems.AddRange(LevelFilterTree._hierarchyInfo.Levels.Select(l => new OlapComboBoxItem(l)));

                _addTopFilterCommand = new RelayCommand(AddTopFilter, CanAddTopFilter);
                _addLogicalFilterCommand = new RelayCommand(AddLogicalFilter, CanAddLogicalFilter);
                // Removal is delegated to the owner and is enabled only while more than one row
                // exists.
                _removeItemCommand = new RelayCommand(() => removeItemAction(this), CanRemoveItem);

                var stackPanel = new StackPanel {Orientation = Orientation.Horizontal};
                stackPanel.Children.Add(_infoBaseCombo);
                stackPanel.Children.Add(new ToolBarDropDownButton
                    {
                        ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcaddhot.png"),
                        Padding = new Thickness(0),
                        BorderThickness = new Thickness(0),
                        DropDownControl = new DropDownMenu
                            {
                                Items =
                                    {
                                        new MenuItem
                                            {
                                                Header = "Add Top Filter",
                                                Command = _addTopFilterCommand
                                            },
                                        new MenuItem
                                            {
                                                Header = "Add Logical group",
                                                Command = _addLogicalFilterCommand
                                            }
                                    }
                            }
                    });
                stackPanel.Children.Add(
                    new ToolBarButton
                        {
                            ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcremovehot.png"),
                            Command = _removeItemCommand
                        });

                // This row is not in the tree yet, so the set holds only the siblings' choices and
                // the combo shows what is still free. For example, with options [hierarchy, L1,
                // L2] and siblings holding the hierarchy and L1, only L2 is listed and index 0
                // selects it.
                UpdateItem(LevelFilterTree.GetSelectedInfo());
                _infoBaseCombo.SelectedIndex = 0;
                UpdateSelectedInfo();

                // The handler is attached after the initial selection, so building the row does
                // not trigger a refresh of its siblings.
                _infoBaseCombo.SelectionChanged += InfoBaseComboOnSelectionChanged;

                IsExpanded = true;
                Header = stackPanel;
            }

            public InfoBase SelectedInfo
            {
                get { return _selectedInfo; }
                // Stores the value and moves the combo to the matching option, or to no selection
                // if none matches. The guard keeps the resulting SelectionChanged from running the
                // sibling refresh.
                private set
                {
                    _selectedInfo = value;
                    _skipUpdateCombo = true;
                    _infoBaseCombo.SelectedItem = _infoBaseComboItems.FirstOrDefault(i => i.InfoBase == value);
                    _skipUpdateCombo = false;
                }
            }

            private bool CanRemoveItem()
            {
                return LevelFilterTree.CanRemoveOlapInfoItem();
            }

            /// <summary>
            /// Handles a user change: it stores the new choice and refreshes every row. The guard
            /// stays set during the refresh, so this row's own UpdateItem returns early and its
            /// list is not rebuilt in that pass.
            /// </summary>
            private void InfoBaseComboOnSelectionChanged(object sender, SelectionChangedEventArgs e)
            {
                if (_skipUpdateCombo)
                {
                    return;
                }
                _skipUpdateCombo = true;
                UpdateSelectedInfo();
                LevelFilterTree.UpdateOlapInfoItems();
                _skipUpdateCombo = false;
            }

            private void UpdateSelectedInfo()
            {
                var item = _infoBaseCombo.SelectedItem as OlapComboBoxItem;
                // A cleared combo leaves SelectedInfo null.
                SelectedInfo = item != null ? item.InfoBase : null;
            }

            /// <summary>
            /// A row holds at most one logical group and at most one top filter; after each add or
            /// remove the command's state is refreshed so the menu item is enabled or disabled.
            /// </summary>
            private bool CanAddLogicalFilter()
            {
                return !Items.OfType<object>().Any(i => i is LogicalFilterTreeViewItem);
            }

            private void AddLogicalFilter()
            {
                Items.Add(new LogicalFilterTreeViewItem(LevelFilterTree, RemoveLogicalFilter));
                _addLogicalFilterCommand.UpdateCanExecuteState();
            }

            private void RemoveLogicalFilter(LogicalFilterTreeViewItem logicalFilterItem)
            {
                Items.Remove(logicalFilterItem);
                _addLogicalFilterCommand.UpdateCanExecuteState();
            }

            private bool CanAddTopFilter()
            {
                return !Items.OfType<object>().Any(i => i is TopFilterTreeViewItem);
            }

            private void AddTopFilter()
            {
                Items.Add(new TopFilterTreeViewItem(LevelFilterTree, RemoveTopFilter));
                _addTopFilterCommand.UpdateCanExecuteState();
            }
            
            private void RemoveTopFilter(TopFilterTreeViewItem topFilterItem)
            {
                Items.Remove(topFilterItem);
                _addTopFilterCommand.UpdateCanExecuteState();
            }

            /// <summary>
            /// Rebuilds the visible options: the current selection always stays, and anything
            /// chosen by another row is dropped. For example, if this row holds L1 and another
            /// holds L2, it shows hierarchy, L1 and any later levels, but not L2. The guard keeps
            /// the Clear and the reselection from being handled as user changes.
            /// </summary>
            public void UpdateItem(HashSet<InfoBase> selected)
            {
                if (_skipUpdateCombo)
                {
                    return;
                }
                _skipUpdateCombo = true;

                var selectedItem = _infoBaseCombo.SelectedItem;
                _infoBaseCombo.Items.Clear();

                foreach (var item in _infoBaseComboItems.Where(i => ReferenceEquals(i, selectedItem) || !selected.Contains(i.InfoBase)))
                {
                    _infoBaseCombo.Items.Add(item);
                }

                _infoBaseCombo.SelectedItem = selectedItem;
                _skipUpdateCombo = false;

                // Row count can change without this row being touched, so the remove command's
                // state is refreshed on every pass.
                _removeItemCommand.UpdateCanExecuteState();
            }

            public LevelFilter_FilterWrapper BuildFilter()
            {
                // Casting to LevelInfo gives null when the hierarchy itself is chosen; Init maps
                // null back to the hierarchy.
                var result = new LevelFilter_FilterWrapper
                    {
                        Level = SelectedInfo as LevelInfo
                    };

                // Children are emitted in tree order; the top filter and the logical group become
                // entries of Filters.
                foreach (var item in Items)
                {
                    var topFilter = item as TopFilterTreeViewItem;
                    if (topFilter != null)
                    {
                        result.Filters.Add(topFilter.BuildFilter());
                    }

                    var logicalFilter = item as LogicalFilterTreeViewItem;
                    if (logicalFilter != null)
                    {
                        result.Filters.Add((FilterWrapperBase)logicalFilter.BuildFilter());
                    }
                }
                
                return result;
            }

            /// <summary>
            /// Mirror of BuildFilter. It restores the level choice, then recreates child items,
            /// adding each to the tree before initializing it. Filter types other than logical
            /// groups and top filters are skipped.
            /// </summary>
            public void Init(LevelFilter_FilterWrapper levelFilterFilterWrapper)
            {
                SelectedInfo = levelFilterFilterWrapper.Level == null ? (InfoBase) LevelFilterTree._hierarchyInfo : levelFilterFilterWrapper.Level;

                foreach (var filter in levelFilterFilterWrapper.Filters)
                {
                    var logicalFilter = filter as LogicalOperation_FilterWrapper;
                    if (logicalFilter != null)
                    {
                        var control = new LogicalFilterTreeViewItem(LevelFilterTree, RemoveLogicalFilter);
                        Items.Add(control);
                        control.Init(logicalFilter);
                    }

                    var topFilter = filter as Top_FilterWrapper;
                    if (topFilter != null)
                    {
                        var control = new TopFilterTreeViewItem(LevelFilterTree, RemoveTopFilter);
                        Items.Add(control);
                        control.Init(topFilter);
                    }
                }
            }

            /// <summary>
            /// Combo option that keeps its InfoBase for matching by reference, and shows the
            /// caption with an icon chosen for that info.
            /// </summary>
            private class OlapComboBoxItem : ComboBoxItem
            {
                public OlapComboBoxItem(InfoBase infoBase)
                {
                    InfoBase = infoBase;
                    this.EnableThemeStyle();
                    var content = new ImageTextContent {Text = infoBase.Caption};
                    content.ImageSource = OlapInfoIconHelper.GetIcon(infoBase);
                    Content = content;
                }

                public InfoBase InfoBase { get; private set; }
            }
        }

        /// <summary>
        /// Child row holding a top-N style filter editor and a remove button; its filter is read
        /// directly from the editor.
        /// </summary>
        private class TopFilterTreeViewItem : LevelFilterTreeViewItem
        {
            private readonly TopFilterControl _topFilterControl;

            public TopFilterTreeViewItem(LevelFilterBuilderControl levelFilterTree,
                System.Action<TopFilterTreeViewItem> removeFilterAction)
                : base(levelFilterTree)
            {
                this.EnableThemeStyle();
                _topFilterControl = new TopFilterControl {MinWidth = 380};
                // The editor gets the cube as soon as it is created; Init later initializes it
                // again with a saved filter as well.
                _topFilterControl.Initialize(levelFilterTree._cubeInfo);

                Header = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                            {
                                _topFilterControl,
                                new ToolBarButton
                                    {
                                        ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcremovehot.png"),
                                        Command = new RelayCommand(() => removeFilterAction(this)),
                                    }
                            }
                    };
            }

            public Top_FilterWrapper BuildFilter()
            {
                return _topFilterControl.Filter;
            }

            public void Init(Top_FilterWrapper topFilter)
            {
                _topFilterControl.Initialize(LevelFilterTree._cubeInfo, topFilter);
            }
        }
       
        /// <summary>
        /// Base for everything that can sit inside a logical group; each subclass turns itself into
        /// a LogicalOperationItem.
        /// </summary>
        private abstract class LogicalOperationFilterTreeViewItem : LevelFilterTreeViewItem
        {
            public abstract LogicalOperationItem BuildFilter();

            protected LogicalOperationFilterTreeViewItem(LevelFilterBuilderControl levelFilterTree)
                : base(levelFilterTree)
            {
            }
        }

        /// <summary>
        /// Logical group row: an AND/OR choice with any number of nested groups, caption filters
        /// and value filters. Unlike the top-level row, it puts no limit on its children.
        /// </summary>
        private class LogicalFilterTreeViewItem : LogicalOperationFilterTreeViewItem
        {
            private readonly LogicalGroupComboBox _logicalGroupComboBox;

            public LogicalFilterTreeViewItem(LevelFilterBuilderControl levelFilterTree,
                System.Action<LogicalFilterTreeViewItem> removeFilterAction)
                : base(levelFilterTree)
            {
                this.EnableThemeStyle();

                var addLogicalGroupCommand = new RelayCommand(AddLogicalGroup);
                var addCaptionFilterCommand = new RelayCommand(AddCaptionFilter);
                var addValueFilterCommand = new RelayCommand(AddValueFilter);

                IsExpanded = true;

                _logicalGroupComboBox = new LogicalGroupComboBox {MinWidth = 80};

                Header = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                            {
                                _logicalGroupComboBox,
                                new ToolBarDropDownButton
                                    {
                                        ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcaddhot.png"),
                                        Padding = new Thickness(0),
                                        BorderThickness = new Thickness(0),
                                        DropDownControl = new DropDownMenu
                                            {
                                                Items =
                                                    {
                                                        new MenuItem
                                                            {
                                                                Header = "Add Logical Group",
                                                                Command = addLogicalGroupCommand
                                                            },
                                                        new MenuItem
                                                            {
                                                                Header = "Add Caption Filter",
                                                                Command = addCaptionFilterCommand
                                                            },
                                                        new MenuItem
                                                            {
                                                                Header = "Add Value Filter",
                                                                Command = addValueFilterCommand
                                                            }
                                                    }
                                            },
                                    },
                                new ToolBarButton
                                    {
                                        ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcremovehot.png"),
                                        Command = new RelayCommand(() => removeFilterAction(this))
                                    }
                            }
                    };
            }

            public override LogicalOperationItem BuildFilter()
            {
                var result = new LogicalOperation_FilterWrapper {Operation = _logicalGroupComboBox.LogicalOperation};

                // The cast requires that every child be a LogicalOperationFilterTreeViewItem; the
                // add methods of this class only ever add such types.
                foreach (LogicalOperationFilterTreeViewItem logicalOperationItem in Items.Cast<LogicalOperationFilterTreeViewItem>())
                {
                    result.Filters.Add(logicalOperationItem.BuildFilter());
                }

                return result;
            }

            private void AddValueFilter()
            {
                Items.Add(new ValueFilterTreeViewItem(LevelFilterTree, RemoveValueFilter));
            }

            private void RemoveValueFilter(ValueFilterTreeViewItem valueFilter)
            {
                Items.Remove(valueFilter);
            }

            private void AddCaptionFilter()
            {
                Items.Add(new CaptionFilterTreeViewItem(LevelFilterTree, RemoveCaptionFilter));
            }

            private void RemoveCaptionFilter(CaptionFilterTreeViewItem captionFilter)
            {
                Items.Remove(captionFilter);
            }

            private void AddLogicalGroup()
            {
                Items.Add(new LogicalFilterTreeViewItem(LevelFilterTree, RemoveLogicalFilter));
            }

            private void RemoveLogicalFilter(LogicalFilterTreeViewItem logicalFilter)
            {
                Items.Remove(logicalFilter);
            }

            /// <summary>
            /// Restores the operation, then rebuilds children recursively. Label_FilterWrapper maps
            /// to a caption item, and items of any other type are skipped.
            /// </summary>
            public void Init(LogicalOperation_FilterWrapper filter)
            {
                _logicalGroupComboBox.LogicalOperation = filter.Operation;

                foreach (LogicalOperationItem logicalOperationItem in filter.Filters)
                {
                    var logicalFilter = logicalOperationItem as LogicalOperation_FilterWrapper;
                    if (logicalFilter != null)
                    {
                        var control = new LogicalFilterTreeViewItem(LevelFilterTree, RemoveLogicalFilter);
                        Items.Add(control);
                        control.Init(logicalFilter);
                    }

                    var labelFilter = logicalOperationItem as Label_FilterWrapper;
                    if (labelFilter != null)
                    {
                        var control = new CaptionFilterTreeViewItem(LevelFilterTree, RemoveCaptionFilter);
                        Items.Add(control);
                        control.Init(labelFilter);
                    }

                    var valueFilter = logicalOperationItem as Value_FilterWrapper;
                    if (valueFilter != null)
                    {
                        var control = new ValueFilterTreeViewItem(LevelFilterTree, RemoveValueFilter);
                        Items.Add(control);
                        control.Init(valueFilter);
                    }
                }
            }
        }

        /// <summary>
        /// Caption filter row; unlike the value and top filter rows, its editor is not given the
        /// cube.
        /// </summary>
        private class CaptionFilterTreeViewItem : LogicalOperationFilterTreeViewItem
        {
            private readonly LabelFilterControl _labelFilterControl;

            public CaptionFilterTreeViewItem(LevelFilterBuilderControl levelFilterTree,
                System.Action<CaptionFilterTreeViewItem> removeFilterAction)
                : base(levelFilterTree)
            {
                this.EnableThemeStyle();
                _labelFilterControl = new LabelFilterControl { MinWidth = 380 };

                Header = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                            {
                                _labelFilterControl,
                                new ToolBarButton
                                    {
                                        ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcremovehot.png"),
                                        Command = new RelayCommand(() => removeFilterAction(this)),
                                    }
                            }
                    };
            }

            public override LogicalOperationItem BuildFilter()
            {
                return _labelFilterControl.Filter;
            }

            public void Init(Label_FilterWrapper filter)
            {
                _labelFilterControl.Initialize(filter);
            }
        }

        /// <summary>
        /// Value filter row; its editor is initialized with the cube on creation and again with the
        /// saved filter in Init.
        /// </summary>
        private class ValueFilterTreeViewItem : LogicalOperationFilterTreeViewItem
        {
            private readonly ValueFilterControl _valueFilterControl;

            public ValueFilterTreeViewItem(LevelFilterBuilderControl levelFilterTree,
                System.Action<ValueFilterTreeViewItem> removeFilterAction)
                : base(levelFilterTree)
            {
                this.EnableThemeStyle();
                _valueFilterControl = new ValueFilterControl {MinWidth = 380};
                _valueFilterControl.Initialize(levelFilterTree._cubeInfo);

                Header = new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                            {
                                _valueFilterControl,
                                new ToolBarButton
                                    {
                                        ImageSource = UriResources.GetImage("/lanvafen.olap;component/controls/images/fcremovehot.png"),
                                        Command = new RelayCommand(() => removeFilterAction(this)),
                                    }
                            }
                    };
            }

            public void Init(Value_FilterWrapper filter)
            {
                _valueFilterControl.Initialize(LevelFilterTree._cubeInfo, filter);
            }

            public override LogicalOperationItem BuildFilter()
            {
                return _valueFilterControl.Filter;
            }
        }

        /// <summary>
        /// Combo for AND or OR, keeping the LogicalOperation property and the selected index in
        /// sync in both directions: index 0 is AND and index 1 is OR.
        /// </summary>
        private class LogicalGroupComboBox : ComboBox
        {
            #region LogicalOperation dependency property

            /// <summary>
            /// Defaults to AND, which matches the SelectedIndex of 0 set in the constructor.
            /// </summary>
            public static readonly DependencyProperty LogicalOperationProperty =
                DPM.Register<OperationTypes, LogicalGroupComboBox>(
                    "LogicalOperation", OperationTypes.AND, c => c.OnLogicalOperationChanged);

            #endregion

            /// <summary>
            /// Stops the property callback and the selection handler from triggering each other.
            /// </summary>
            private bool _suspendHandler;

            public LogicalGroupComboBox()
            {
                this.EnableThemeStyle();
                Items.Add(new ComboBoxItem { Content = new Lanvafen.AgOlap.Controls.Filters.FilterOperationItemControl(OperationTypes.AND) });
                Items.Add(new ComboBoxItem { Content = new Lanvafen.AgOlap.Controls.Filters.FilterOperationItemControl(OperationTypes.OR) });
                SelectedIndex = 0;
                SelectionChanged += OnSelectionChanged;
            }

            public OperationTypes LogicalOperation
            {
                get { return (OperationTypes)GetValue(LogicalOperationProperty); }
                set { SetValue(LogicalOperationProperty, value); }
            }

            private void OnLogicalOperationChanged()
            {
                if (_suspendHandler)
                {
                    return;
                }
                _suspendHandler = true;
                // Any value other than AND maps to index 1 (OR).
                SelectedIndex = LogicalOperation == OperationTypes.AND ? 0 : 1;
                _suspendHandler = false;
            }

            private void OnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
            {
                if (_suspendHandler)
                {
                    return;
                }
                _suspendHandler = true;
                // Setting the property here raises OnLogicalOperationChanged, which returns early
                // because of the guard, so the index is not set again.
                LogicalOperation = SelectedIndex == 0 ? OperationTypes.AND : OperationTypes.OR;
                _suspendHandler = false;
            }
        }
    }
}
