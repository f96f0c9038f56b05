/*
 * Two drop-down pickers over an OLAP cube's metadata. LevelDropDownControl fills its templated
 * TreeView with dimensions, hierarchies and levels from CubeInfo. It filters that tree by search
 * text after a pause, and turns a level pick into SelectedInfo, which closes the drop-down,
 * updates the icon and raises SelectedDataChanged. MeasureChoiceDropDown builds its popup in code,
 * with a search box above a measure-and-calculation chooser. Clicks, Enter or direct assignment
 * all end in SelectedUniqueName, which looks the name up among cube measures and calculated
 * members to set the button's text and icon. CubeInfo and CalculatedMembers need to be set before
 * SelectedUniqueName, or the lookup finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Metadata;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Theming;
using garsaNex.XamlCore.XamlExtensions;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Picks a single level from a cube; the visual parts come from the template, so the TreeView
    /// and SearchBox exist only after OnApplyTemplate.
    /// </summary>
    public class LevelDropDownControl : Control
    {
        private TreeView _treeView;
        private SearchBox _searchBox;

        public LevelDropDownControl()
        {
            DefaultStyleKey = typeof(LevelDropDownControl);
        }

        public static readonly DependencyProperty CubeInfoProperty = DPM.Register<CubeDefInfo, LevelDropDownControl>("CubeInfo", h => h.OnCubeInfoChanged);
        public static readonly DependencyProperty SelectedInfoProperty = DPM.Register<InfoBase, LevelDropDownControl>("SelectedInfo", h => h.OnSelectedInfoChanged);
        public static readonly DependencyProperty IsDropDownOpenProperty = DPM.Register<bool, LevelDropDownControl>("IsDropDownOpen");

        private static readonly garsaNex.XamlCore.PropertyCore.DependencyPropertyKeyXm ActualIconPropertyKey = DPM.RegisterReadOnly<ImageSource, LevelDropDownControl>("ActualIcon");

        public static readonly DependencyProperty ActualIconProperty = ActualIconPropertyKey.DependencyProperty;
        public ImageSource ActualIcon
        {
            get { return (ImageSource)GetValue(ActualIconProperty); }
            private set { this.SetValue(ActualIconPropertyKey, value); }
        }


        public bool IsDropDownOpen
        {
            get { return (bool) GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public CubeDefInfo CubeInfo
        {
            get { return (CubeDefInfo) GetValue(CubeInfoProperty); }
            set { SetValue(CubeInfoProperty, value); }
        }

        public InfoBase SelectedInfo
        {
            get { return (InfoBase)GetValue(SelectedInfoProperty); }
            set { SetValue(SelectedInfoProperty, value); }
        }

        /// <summary>
        /// Rebuilds the tree for the new cube. Before the template is applied, InitializeTree
        /// returns early and OnApplyTemplate builds the tree later instead.
        /// </summary>
        void OnCubeInfoChanged()
        {
            InitializeTree();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must supply parts named "TreeView" and "Filter"; the casts and the
            // handler hookups below assume both are present.
            _treeView = (TreeView)GetTemplateChild("TreeView");

            _searchBox = (SearchBox)GetTemplateChild("Filter");
            _searchBox.ActualSearchTextChanged += SearchBoxOnActualSearchTextChanged;

            _treeView.SelectedItemChanged += OnSelectedTreeViewItemChanged;

            // Builds the tree now because CubeInfo may have been set before the template existed.
            InitializeTree();
        }

        /// <summary>
        /// Handle of the pending delayed filter run; it is replaced on every search text change.
        /// </summary>
        private IDisposable _delayApplySearchFilter;
        private void SearchBoxOnActualSearchTextChanged(object sender, EventArgs e)
        {
            // The previous handle is passed to DisposeExchange together with a new 450 ms delayed
            // call to ApplySearchFilter, and the result is kept for the next change.
            _delayApplySearchFilter = _delayApplySearchFilter.DisposeExchange(TimerUtil.DelayedExecute(TimeSpan.FromMilliseconds(450), ApplySearchFilter));
        }

        private void ApplySearchFilter()
        {
            // If the search box not loosing focus it's a feature
            var focusAction = new Action(() => _searchBox.Focus());
            Dispatcher.BeginInvoke(focusAction);

            var searchString = _searchBox.ActualSearchText;
            // A blank search text shows every item again and returns.
            if (string.IsNullOrWhiteSpace(searchString))
            {
                foreach (var viewItem in EnumerateItems())
                {
                    viewItem.Show();
                }
                return;
            }

            if (CubeInfo == null)
            {
                return;
            }

            // Case-insensitive substring test, and null captions never match. For example, "date"
            // matches "Order Date" but not "Year".
            Func<string, bool> show = s => !Monads.IsNull(s) && s.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) != -1;

            var visibleDimensions = new HashSet<DimensionInfo>();
            foreach (var dimension in CubeInfo.Dimensions)
            {
                // A dimension is kept when its own caption or any hierarchy or level caption
                // matches.
                if (!show(dimension.Caption) && !dimension.Hierarchies.Any(h => show(h.Caption) || h.Levels.Any(l => show(l.Caption))))
                {
                    continue;
                }
                visibleDimensions.Add(dimension);
            }

            // load all
            foreach (var viewItem in _treeView.Items.Cast<OlapTreeViewItem>().Where(i => visibleDimensions.Contains<InfoBase>(i.OlapInfo)))
            {
                // Children of the matching dimensions, and their hierarchies' levels, must be
                // loaded before the walk below, because EnumerateItems only sees items already in
                // the tree.
                CubeBrowserBuilder.EnsureLoaded(viewItem);
                foreach (var childItem in EnumerateItems(viewItem.Items))
                {
                    CubeBrowserBuilder.EnsureLoaded(childItem);
                }
            }

            // hide all
            foreach (var viewItem in EnumerateItems())
            {
                viewItem.Hide();
            }

            var itemsToShow = new HashSet<OlapTreeViewItem>();
            // Only items whose own caption matches are shown. Their OlapTreeViewItem ancestors, up
            // to but not including the TreeView, are collected so the path to each match stays
            // visible. Children of a matching dimension stay hidden unless they match too.
            foreach (var viewItem in EnumerateItems().Where(i => show(i.OlapInfo.Caption)))
            {
                viewItem.Show();
                itemsToShow.AddRange(viewItem.VisualAncestors()
                         .TakeWhile(parent => !ReferenceEquals(parent, _treeView))
                         .OfType<OlapTreeViewItem>());
            }

            //expand all
            foreach (var viewItem in itemsToShow)
            {
                viewItem.Show();
                viewItem.IsExpanded = true;
            }
        }

        private IEnumerable<OlapTreeViewItem> EnumerateItems()
        {
            return EnumerateItems(_treeView.Items);
        }

        /// <summary>
        /// Breadth-first and lazy: items with a null OlapInfo are not yielded, but their children
        /// are still queued and walked.
        /// </summary>
        private IEnumerable<OlapTreeViewItem> EnumerateItems(ItemCollection items)
        {
            var queue = new Queue<OlapTreeViewItem>(items.Cast<OlapTreeViewItem>());
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                if (item.OlapInfo != null)
                {
                    yield return item;
                }
                foreach (OlapTreeViewItem childItem in item.Items)
                {
                    queue.Enqueue(childItem);
                }
            }
        }

        /// <summary>
        /// Only a LevelInfo is passed on. Selecting a dimension or hierarchy item leaves
        /// SelectedInfo as it was.
        /// </summary>
        private void OnSelectedTreeViewItemChanged(object sender, RoutedPropertyChangedEventArgs<object> routedPropertyChangedEventArgs)
        {
            // When the selection is cleared, SelectedItem is null and nothing is chosen.
            var selectedInfo = _treeView.SelectedItem as OlapTreeViewItem;
            var levelInfo = selectedInfo == null ? null : selectedInfo.OlapInfo as LevelInfo;
            if (levelInfo != null)
            {
                SelectedInfo = selectedInfo.OlapInfo;
            }
        }

        /// <summary>
        /// Called from both the CubeInfo change and OnApplyTemplate, so it must tolerate a missing
        /// template. A null cube empties the tree.
        /// </summary>
        private void InitializeTree()
        {
            if (_treeView == null)
            {
                return;
            }

            if (CubeInfo != null)
            {
                // The flags limit the built tree to dimension, hierarchy and level nodes.
                CubeBrowserBuilder.Build(CubeInfo, new TreeViewItemCubeBrowserBuilderEx(_treeView),
                    DataType.Dimension | DataType.Hierarchy | DataType.Level);
            }
            else
            {
                _treeView.Items.Clear();
            }
        }

        /// <summary>
        /// Runs on every SelectedInfo change. The icon is updated only for a LevelInfo, so any
        /// other value keeps the previous icon, while the drop-down still closes and the event
        /// still fires.
        /// </summary>
        private void OnSelectedInfoChanged()
        {
            IsDropDownOpen = false;

            LevelInfo levelInfo = SelectedInfo as LevelInfo;
            if (levelInfo != null)
            {
                ActualIcon = OlapInfoIconHelper.GetIcon(levelInfo);
            }
            OnSelectedDataChanged();
        }

        public event EventHandler SelectedDataChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot cause a null call.
        /// </summary>
        protected virtual void OnSelectedDataChanged()
        {
            var handler = SelectedDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Button that opens a bar with a filter box and a measure/calculation chooser; the chosen item
    /// is exposed as SelectedUniqueName.
    /// </summary>
    public class MeasureChoiceDropDown : DropDownButton
    {
        private CubeDefInfo _cubeInfo;
        private List<CalcMemberInfo> _calculatedMembers;
        private General.Tree.CustomTreeNode _selectedNode;

        public MeasureChoiceDropDown()
        {
            DefaultStyleKey = typeof(MeasureChoiceDropDown);

            // Row 0 (auto height) holds the search box, and row 1 fills the rest with the chooser.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());

            _textSearch = new SearchBox { Margin = new Thickness(5), WatermarkText = Localization.SearchBox_Filter };

            // Each text change restarts a 250 ms trigger that refocuses the search box and hands
            // the text to the chooser's CaptionFilter.
            var trigger = new DelayedTriggerAction(() =>
                {
                    var focusAction = new Action(() => _textSearch.Focus());
                    Dispatcher.BeginInvoke(focusAction);

                    _measureChoice.CaptionFilter = _textSearch.ActualSearchText;
                }) { Delay = TimeSpan.FromMilliseconds(250) };
            _textSearch.ActualSearchTextChanged += (sender, args) => trigger.Trigger();

            Grid.SetRow(_measureChoice, 1);
            grid.Children.Add(_measureChoice);
            grid.Children.Add(_textSearch);
            _dropDownBar.Content = grid;

            _dropDownBar.ShowArrow = false;
            _dropDownBar.AllowMotionAnimation = false;
            _dropDownBar.AllowOpacityAnimation = false;

            _dropDownBar.MinWidth = 200;
            _dropDownBar.MinHeight = 100;

            DropDownControl = _dropDownBar;
            // The bar opens and closes with the button, under it.
            _dropDownBar.PlacementTarget = this;
            // Two-way, so opening or closing either the button or the bar keeps both in step.
            _dropDownBar.SetBinding(DropDownBar.IsOpenProperty, new System.Windows.Data.Binding("IsOpen") { Source = this, Mode = System.Windows.Data.BindingMode.TwoWay });

            // Не позволяем закрывать окно PopupBar при обработке
            _measureChoice.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(MeasureChoiceOnMouseLeftButtonDown), true);
            _measureChoice.MouseLeftButtonUp += MeasureChoiceOnMouseLeftButtonUp;
            _measureChoice.KeyDown += MeasureChoiceOnKeyDown;

            _dropDownBar.IsOpenChanged += DropDownBarOnIsOpenChanged;

            Content = _imageTextContent;
        }

        /// <summary>
        /// Escape closes without changing the selection. Enter applies the chooser's current unique
        /// name only when one is selected.
        /// </summary>
        private void MeasureChoiceOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Key == Key.Escape)
            {
                IsDropDownOpen = false;
                return;
            }

            if (keyEventArgs.Key == Key.Enter && _measureChoice.SelectedUniqueName != null)
            {
                ApplySelection(_measureChoice.SelectedUniqueName);
            }
        }

        private General.Tree.CustomTreeNode _mouseDownNode;
        /// <summary>
        /// Capturing the mouse on the node sends the matching button-up back through it to the
        /// chooser, where it is applied. When the press is inside both kinds of node, the
        /// calculated member node wins because it is assigned last. If capture fails, nothing is
        /// remembered.
        /// </summary>
        private void MeasureChoiceOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = ((UIElement) e.OriginalSource);
            var treeNode = element.FindVisualParent<General.Tree.MeasureTreeNode>();
            if (treeNode != null && treeNode.Info is MeasureInfo && treeNode.CaptureMouse())
            {
                _mouseDownNode = treeNode;
            }

            var calcMemberTreeNode = element.FindVisualParent<General.Tree.CalculatedMemberTreeNode>();
            if (calcMemberTreeNode != null && calcMemberTreeNode.CaptureMouse())
            {
                _mouseDownNode = calcMemberTreeNode;
            }

        }

        /// <summary>
        /// On opening, every ancestor of the current selection is expanded (the do-while also
        /// expands the node itself). The node is then selected and focused once layout has run, so
        /// it is visible in the tree.
        /// </summary>
        private void DropDownBarOnIsOpenChanged(object sender, EventArgs eventArgs)
        {
            if (!_dropDownBar.IsOpen || _selectedNode == null)
            {
                return;
            }

            var node = _selectedNode;
            do
            {
                node.IsExpanded = true;
                node = node.ParrentNode;
            } while (node != null);

            _selectedNode.IsSelected = true;
            _selectedNode.InvokeOnLayoutUpdate(() => _selectedNode.Focus());
        }

        /// <summary>
        /// A release without a matching captured press does nothing. _mouseDownNode is cleared
        /// afterwards so the next click starts fresh.
        /// </summary>
        private void MeasureChoiceOnMouseLeftButtonUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (_mouseDownNode == null)
            {
                return;
            }

            _mouseDownNode.ReleaseMouseCapture();
            ApplySelection(_mouseDownNode);

            _mouseDownNode = null;
        }

        static MeasureChoiceDropDown()
        {
            // Needed for generic / blend theme styles
            ThemeManager.EnableThemeStyle<MeasureChoiceDropDown>();
        }

        /// <summary>
        /// The same instance is ignored, and a new cube reloads the chooser. SelectedUniqueName is
        /// not looked up again, so the displayed text stays until it is reassigned.
        /// </summary>
        public CubeDefInfo CubeInfo
        {
            get { return _cubeInfo; }
            set
            {
                if (ReferenceEquals(_cubeInfo, value))
                {
                    return;
                }

                _cubeInfo = value;
                Initialize();
            }
        }

        /// <summary>
        /// Passed to the chooser on every set, with no equality check.
        /// </summary>
        public List<CalcMemberInfo> CalculatedMembers
        {
            get { return _calculatedMembers; }
            set
            {
                _calculatedMembers = value;
                _measureChoice.SetCustomCalculations(value);
            }
        }

        public event EventHandler SelectedInfoChanged;

        /// <summary>
        /// Measures are keyed by MeasureInfo.UniqueName and calculations by their Name, matching
        /// how FindMeasure and FindCalculation search.
        /// </summary>
        private void ApplySelection(General.Tree.CustomTreeNode node)
        {
            IsDropDownOpen = false;

            var measureNode = node as General.Tree.MeasureTreeNode;
            if (measureNode != null)
            {
                SelectedUniqueName = ((MeasureInfo)measureNode.Info).UniqueName;
            }

            var calcNode = node as General.Tree.CalculatedMemberTreeNode;
            if (calcNode != null)
            {
                SelectedUniqueName = calcNode.Info.Name;
            }
        }

        private void ApplySelection(string uniqueName)
        {
            IsDropDownOpen = false;
            SelectedUniqueName = uniqueName;
        }

        private readonly DropDownBar _dropDownBar = new DropDownBar();
        private readonly MeasureAndCalculationChoiceCtrl _measureChoice = new MeasureAndCalculationChoiceCtrl();
        private readonly ImageTextContent _imageTextContent = new ImageTextContent();
        private readonly SearchBox _textSearch;
        private string _selectedUniqueName;

        /// <summary>
        /// Returns null without a cube; otherwise the first measure whose UniqueName is equal by
        /// ordinal string comparison.
        /// </summary>
        private MeasureInfo FindMeasure(string measureUniqueName)
        {
            if (CubeInfo == null)
            {
                return null;
            }
            return CubeInfo.Measures.FirstOrDefault(mi => mi.UniqueName == measureUniqueName);
        }

        private CalcMemberInfo FindCalculation(string calculationUniqueName)
        {
            if (CalculatedMembers == null)
            {
                return null;
            }
            return CalculatedMembers.FirstOrDefault(ci => ci.Name == calculationUniqueName);
        }

        /// <summary>
        /// The check is by reference, so an equal string held in a different instance still runs
        /// the lookup and raises the event again.
        /// </summary>
        public string SelectedUniqueName
        {
            get { return _selectedUniqueName; }
            set
            {
                if (ReferenceEquals(_selectedUniqueName, value))
                {
                    return;
                }

                _selectedUniqueName = value;

                if (_selectedUniqueName != null)
                {
                    // Measures are searched first, then calculations. If both match, the
                    // calculation's text, icon and node overwrite the measure's.
                    var measureInfo = FindMeasure(_selectedUniqueName);
                    if (measureInfo != null)
                    {
                        _imageTextContent.Text = measureInfo.Caption;
                        // A measure with a non-empty Expression gets the calculated-measure icon;
                        // a plain measure gets the ordinary one.
                        _imageTextContent.ImageSource = string.IsNullOrEmpty(measureInfo.Expression)
                            ? UriResources.Images.Measure16
                            : UriResources.Images.MeasureCalc16;

                        _selectedNode = _measureChoice.FindMeasureNode(measureInfo.UniqueName);
                    }

                    var calcInfo = FindCalculation(_selectedUniqueName);
                    if (calcInfo != null)
                    {
                        _imageTextContent.Text = calcInfo.Name;
                        _imageTextContent.ImageSource = UriResources.Images.CustomMeasure16;

                        _selectedNode = _measureChoice.FindCalculatedMember(calcInfo.Name);
                    }

                    // An unknown name, or one set before CubeInfo is loaded, clears the display,
                    // but the name itself is kept and the event is still raised.
                    if (measureInfo == null && calcInfo == null)
                    {
                        _imageTextContent.Text = null;
                        _imageTextContent.ImageSource = null;
                        _selectedNode = null;
                    }
                }
                else
                {
                    _imageTextContent.Text = null;
                    _imageTextContent.ImageSource = null;
                    _selectedNode = null;
                }

                OnSelectedInfoChanged();
            }
        }

        /// <summary>
        /// Hands the cube to the chooser, which rebuilds its tree of measures.
        /// </summary>
        private void Initialize()
        {
            _measureChoice.Initialize(CubeInfo);
        }

        protected virtual void OnSelectedInfoChanged()
        {
            EventHandler handler = SelectedInfoChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Goes through the SelectedUniqueName setter, so the display updates and
        /// SelectedInfoChanged is raised as for any other assignment.
        /// </summary>
        internal void SelectMeasure(string measureUniqueName)
        {
            SelectedUniqueName = measureUniqueName;
        }
    }
}
