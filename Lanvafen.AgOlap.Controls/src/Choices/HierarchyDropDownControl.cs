/*
 * Shows a cube's dimensions, hierarchies and levels in a templated tree inside a drop-down and
 * lets the user pick one hierarchy or level. Setting CubeInfo or applying the template rebuilds
 * the tree, and nodes appear only once both have happened. Typing in the search box schedules a
 * delayed filter pass that hides non-matching nodes and expands the ancestors of matches. Choosing
 * a hierarchy or level node writes SelectedInfo, whose change handler closes the drop-down,
 * updates ActualIcon and raises SelectedDataChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Metadata;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore;
using garsaNex.XamlCore.Extensions;
using garsaNex.XamlCore.Theming;
using garsaNex.XamlCore.XamlExtensions;
using garsaNex.UI.Controls;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls.Choices
{
    public class HierarchyDropDownControl : Control
    {
        /// <summary>
        /// Handle of the pending delayed filter run; each new search text replaces it.
        /// </summary>
        private IDisposable _delayApplySearchFilter;
        private SearchBox _searchBox;

        public event EventHandler SelectedDataChanged;
        private TreeView _treeView;

        public static readonly DependencyProperty CubeInfoProperty =
            DPM.Register<CubeDefInfo, HierarchyDropDownControl>("CubeInfo", h => h.OnCubeInfoChanged);

        public static readonly DependencyProperty SelectedInfoProperty =
            DPM.Register<InfoBase, HierarchyDropDownControl>("SelectedInfo", h => h.OnSelectedInfoChanged);

        public static readonly DependencyProperty IsDropDownOpenProperty = DPM.Register<bool, HierarchyDropDownControl>("IsDropDownOpen");

        /// <summary>
        /// ActualIcon can only be set from inside the control, through this key.
        /// </summary>
        private static readonly garsaNex.XamlCore.PropertyCore.DependencyPropertyKeyXm ActualIconPropertyKey =
            DPM.RegisterReadOnly<ImageSource, HierarchyDropDownControl>("ActualIcon");

        public static readonly DependencyProperty ActualIconProperty = ActualIconPropertyKey.DependencyProperty;

        public HierarchyDropDownControl()
        {
            DefaultStyleKey = typeof (HierarchyDropDownControl);
        }

        #region Свойства

        public ImageSource ActualIcon
        {
            get { return (ImageSource) GetValue(ActualIconProperty); }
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
            get { return (InfoBase) GetValue(SelectedInfoProperty); }
            set { SetValue(SelectedInfoProperty, value); }
        }

        private void OnCubeInfoChanged()
        {
            InitializeTree();
        }

        #endregion

        #region реализация

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply parts named "TreeView" and "Filter"; the casts assume these
            // types.
            _treeView = (TreeView) GetTemplateChild("TreeView");
            _searchBox = (SearchBox) GetTemplateChild("Filter");
            _searchBox.ActualSearchTextChanged += SearchBoxOnActualSearchTextChanged;

            _treeView.SelectedItemChanged += OnSelectedTreeViewItemChanged;
            InitializeTree();
        }

        /// <summary>
        /// Restarts a 450 ms delay before ApplySearchFilter runs.
        /// </summary>
        private void SearchBoxOnActualSearchTextChanged(object sender, EventArgs eventArgs)
        {
            // задержим обновление фильтра для предотвращения тормозов
            _delayApplySearchFilter = _delayApplySearchFilter.DisposeExchange( TimerUtil.DelayedExecute( TimeSpan.FromMilliseconds( 450 ), ApplySearchFilter ));
        }

        /// <summary>
        /// Shows matching nodes plus their ancestors and expands those ancestors. Blank or
        /// whitespace text shows every node again and returns early.
        /// </summary>
        private void ApplySearchFilter()
        {
            // для страховки
            Dispatcher.BeginInvoke(() => _searchBox.Focus());

            string searchString = _searchBox.ActualSearchText;
            // Blank text undoes any earlier filter by showing every node.
            if (string.IsNullOrWhiteSpace(searchString))
            {
                foreach (var item in EnumerateItems())
                {
                    item.Show();
                }
                return;
            }

            // Without a cube there is nothing to match, so the nodes keep their current
            // visibility.
            if (CubeInfo == null)
            {
                return;
            }

            // Case-insensitive substring test where a null caption never matches; for example,
            // "date" matches "Order Date".
            Func<String, bool> show = s => !s.IsNull() && s.IndexOf( searchString, StringComparison.OrdinalIgnoreCase ) != -1;
            var visibleDimensions = new HashSet<DimensionInfo>();

            foreach (DimensionInfo dimensionInfo in CubeInfo.Dimensions)
            {
                IEnumerable<HierarchyInfo> hierarchies = dimensionInfo.Hierarchies;

                // A dimension counts when its own caption or any of its hierarchy captions match;
                // level captions are not checked here.
                if (!show(dimensionInfo.Caption) && !hierarchies.Any(h => show(h.Caption)))
                {
                    continue;
                }

                visibleDimensions.Add(dimensionInfo);
            }

            foreach (var dim in _treeView.Items.Cast<OlapTreeViewItem>().Where(i => visibleDimensions.Contains(i.OlapInfo)))
            {
                // Loads the children of each matching dimension's root node, so EnumerateItems,
                // which walks only existing Items, can reach them.
                CubeBrowserBuilder.EnsureLoaded(dim);
            }

            foreach (var item in EnumerateItems())
            {
                // Hiding everything first leaves visible only matches and, below, their ancestors.
                item.Hide();
            }

            // а теперь отфильтруем
            var itemsToShow = new HashSet<OlapTreeViewItem>();
            foreach (var item in EnumerateItems().Where(i => show(i.OlapInfo.Caption)))
            {
                // Every OlapTreeViewItem ancestor up to the tree itself is collected so that the
                // match is not left under a hidden parent.
                item.Show();

                // нужно показать всех кто выше по иерархии, включая наш треевью
                itemsToShow.AddRange( item.VisualAncestors().TakeWhile( parent => !ReferenceEquals( parent, _treeView ) ).OfType<OlapTreeViewItem>() );
            }

            // выполняем только для уникальных строк
            foreach (var item in itemsToShow)
            {
                // The set holds each ancestor once, even when several matches share it.
                item.Show();
                item.IsExpanded = true;
            }

        }

        /// <summary>
        /// поиск элементов treeView
        /// </summary>
        private IEnumerable<OlapTreeViewItem> EnumerateItems()
        {
            return EnumerateItems(_treeView.Items);
        }

        /// <summary>
        /// поиск элементов в итеме иерархии
        /// </summary>
        private IEnumerable<OlapTreeViewItem> EnumerateItems(ItemCollection items)
        {
            // Breadth-first walk; items without OlapInfo are skipped but their children are still
            // visited.
            var queue = new Queue<OlapTreeViewItem>(items.Cast<OlapTreeViewItem>());

            // нам нужны только элементы с инфобэис
            while (queue.Count != 0)
            {
                var item = queue.Dequeue();

                if (null != item.OlapInfo)
                {
                    yield return item;
                }

                foreach (OlapTreeViewItem treeItem in item.Items)
                {
                    queue.Enqueue(treeItem);
                }
            }

        }

        private void OnSelectedTreeViewItemChanged(object sender, RoutedPropertyChangedEventArgs<object> routedPropertyChangedEventArgs)
        {
            var selected = (OlapTreeViewItem) _treeView.SelectedItem;

            // Clearing the selection leaves SelectedInfo unchanged.
            if (null == selected)
            {
                return;
            }

            HierarchyInfo hierarchyInfo = selected.OlapInfo as HierarchyInfo;
            LevelInfo levelInfo = selected.OlapInfo as LevelInfo;

            // Only hierarchy and level nodes become the selection; dimension nodes are ignored.
            if ( !(null == hierarchyInfo)|| !(null == levelInfo))
            {
                SelectedInfo = selected.OlapInfo;
            }
        }

        private void InitializeTree()
        {
            // Called from OnCubeInfoChanged and OnApplyTemplate; before the template is applied
            // there is no tree, and the later template call builds it.
            if (null == _treeView)
            {
                return;
            }

            if (CubeInfo != null)
            {
                // The Ex builder makes every node an OlapTreeViewItem that carries its InfoBase,
                // which filtering and selection rely on.
                CubeBrowserBuilder.Build( CubeInfo, new TreeViewItemCubeBrowserBuilderEx(_treeView), DataType.Dimension | DataType.Hierarchy | DataType.Level);
            }

            else
            {
                _treeView.Items.Clear();
            }
        }

        private void OnSelectedInfoChanged()
        {
            // гасим выпадающий список - пользователь выбрал данные
            IsDropDownOpen = false;
            // If the value is neither a hierarchy nor a level, for example null, ActualIcon keeps
            // its previous image.
            HierarchyInfo hierarchyInfo = SelectedInfo as HierarchyInfo;
            LevelInfo levelInfo = SelectedInfo as LevelInfo;

            if (hierarchyInfo != null)
            {
                ActualIcon = OlapInfoIconHelper.GetIcon(hierarchyInfo);
            }
            else
                if (levelInfo != null)
                {
                    ActualIcon = OlapInfoIconHelper.GetIcon(levelInfo);
                }

            OnSelectedDataChanged();
        }

        protected virtual void OnSelectedDataChanged()
        {
            // Copying to a local keeps the null check and the call on the same handler list.
            EventHandler handler = SelectedDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion
    }

    /// <summary>
    /// Tree node tagged with the metadata object it shows; the builder fills OlapInfo.
    /// </summary>
    public class OlapTreeViewItem : TreeViewItem
    {
        public InfoBase OlapInfo { get; set; }

        public OlapTreeViewItem()
        {
            // использовать стиль onResource именно для этого элемента
            this.EnableThemeStyle();
        }
    }
}
