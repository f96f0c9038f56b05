/*
 * Shows the members of one OLAP level as selectable buttons in a virtualized list, loads them page
 * by page with MDX queries, and publishes the ticked members as a comma-joined set in ResultSet.
 * Configuration arrives through Initialize(config, set) or the OlapConfiguration setter. Both
 * paths end in UpdateSlicer, which first waits for the level's properties and then builds an
 * ObservableMdxVirtualSourceCollection from a count query and a page query. Every created item is
 * watched for IsSelected changes, which keep _selectedItems and ResultSet in step and raise
 * ResultSetChanged. Sort order, show-selected mode and an optional filter set from the filter
 * dialog all feed the next query or view rebuild. Continuations use
 * TaskScheduler.FromCurrentSynchronizationContext, so callers need a current synchronization
 * context, such as the UI thread's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Text;

using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.AgOlap.DataVirtualization;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.AgOlap.Controls.Filters;
using garsaNex.UI;
using Lanvafen.AgOlap.Controls.General;

using MenuItem = garsaNex.UI.Controls.MenuItem;
using MenuItemSeparator = garsaNex.UI.Controls.MenuItemSeparator;
using Orientation = System.Windows.Controls.Orientation;
using garsaNex.UI.Controls;
using garsaNex.Core;
using garsaNex.Core.Extensions;
using Lanvafen.AgOlap.Converters;
using Lanvafen.Olap.Core.Common;
using System.Threading.Tasks;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Providers;

namespace Lanvafen.AgOlap.Controls.Slicer
{
    using ContextMenu = garsaNex.UI.Controls.ContextMenu;

    public partial class SlicerCtrl : UserControl, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public SlicerCtrl()
        {
            // The XAML parts must exist before anything else here runs, because the next line and
            // every later method use LayoutRoot, ItemsHost and labelSlicer.
            InitializeComponent();
            // Reading this.ContextMenu here builds the menu through the virtual CreateContextMenu
            // and raises ContextMenuCreated while the object is still being constructed. A
            // subclass override therefore runs before the subclass constructor body, and later
            // subscribers only ever receive the cached menu.
            ContextMenuService.SetContextMenu(LayoutRoot, this.ContextMenu);
        } 
        #endregion

        #region Действия для слайсера
        /// <summary>
        /// Действия для слайсера
        /// </summary>
        public enum SlicerActionType
        {
            /// <summary>
            /// None has no menu item and no branch in ContextMenuItemClick. Used as a sort order,
            /// MdxQueryDefault builds an empty query string for it.
            /// </summary>
            None,
            /// <summary>
            /// Установить свойства для загрузки данных
            /// </summary>
            SettingSlice,
            /// <summary>
            /// Установить свойства отображения
            /// </summary>
            SettingGrid,
            /// <summary>
            /// Установить фильтр для загрузки отдельных данных
            /// </summary>
            SettingFilter,
            /// <summary>
            /// Поменять ориентацию контрола
            /// </summary> 
            ChangeDirection,
            /// <summary>
            /// Обновляет контрол
            /// </summary> 
            Refresh,
            /// <summary>
            /// Показать выбранные элементы
            /// </summary> 
            ShowSelected,
            /// <summary>
            /// Очистить выбор элементов
            /// </summary> 
            Clear,
            /// <summary>
            /// Сортировка по возрастанию
            /// </summary> 
            SortingAscending,
            /// <summary>
            /// Сортировка по убыванию
            /// </summary> 
            SortingDescending,
            /// <summary>
            /// Сортировки по умолчанию
            /// </summary> 
            SortingDefault
        } 
        #endregion

        #region Закрытые, защищенные(protected) и внутренние (internal) переменные

        /// <summary>
        /// Коллекция выбранных элементов слайсера
        /// </summary>
        private readonly List<SlicerItem> _selectedItems = new List<SlicerItem>();
        /// <summary>
        /// CreateSlicerItemImpl appends every item it creates here, including the explicit ones
        /// loaded by InitializeBySet. The list is exposed as-is through SlicerItemCollection.
        /// </summary>
        private readonly List<SlicerItem> _slicerItemCollection = new List<SlicerItem>();
        /// <summary>
        /// Stays null until EnsureLevelPropertiesLoaded finishes, and becomes null again after
        /// Initialize() or Dispose. A null value forces a new properties load on the next
        /// UpdateSlicer.
        /// </summary>
        private List<LevelPropertyInfo> _levelProperties;
        /// <summary>
        /// While this is null, UpdateSlicer, InitCollectionSource and InitializeBySet return
        /// without querying anything.
        /// </summary>
        private SlicerOlapConfiguration? _olapConfiguration;

        /// <summary>
        /// The page-query delegate reads this field each time a page is requested. Changing it
        /// without rebuilding the source would mix sort orders between pages.
        /// </summary>
        private SlicerActionType _slicerCurrentSortingType = SlicerActionType.SortingDefault;
        /// <summary>
        /// When true, UpdateSlicerImpl feeds the view from _selectedItems instead of the MDX
        /// source. Only ClearSelection and Clear turn it off.
        /// </summary>
        private bool _slicerShowSelectedMode;
        /// <summary>
        /// Set for as long as a level-properties request is outstanding.
        /// EnsureLevelPropertiesLoaded drops any call made during that time.
        /// </summary>
        private bool _propertiesLoading;
        /// <summary>
        /// Raised by ClearSelectedItems so that unticking items does not remove them from
        /// _selectedItems while that list is being enumerated.
        /// </summary>
        private bool _disableSelectionNotifications;
        /// <summary>
        /// Built on the first read of ContextMenu and released by Dispose.
        /// </summary>
        private ContextMenu m_ContextMenu;
        private bool _isWaiting;
        private ILogService _logManager;
        private IDataLoader _olapDataLoader;
        /// <summary>
        /// Backing field of ResultSet. Write it through the property so that ResultSetChanged
        /// fires.
        /// </summary>
        private string _resultSet;
        /// <summary>
        /// The current paged source. InitCollectionSource replaces it, and ResetSourceCollection
        /// only unsubscribes from the old one.
        /// </summary>
        private ObservableMdxVirtualSourceCollection<SlicerItem> _sourceCollection;
        #endregion

        #region Closed Vars

        /// <summary>
        /// Коллекция свойств уровня по умолчанию.
        /// </summary>
        private static readonly List<LevelPropertyInfo> DefaultProperties = new List<LevelPropertyInfo>
                                                                                {
                                                                                    new LevelPropertyInfo("Caption", "Caption"),
                                                                                    new LevelPropertyInfo("Name", "Name"),
                                                                                };
        #endregion

        #region Свойства

        /// <summary>
        /// Ориентация слайсера
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Количество столбцов в слайсере
        /// </summary>
        public int LineSize
        {
            get { return (int) GetValue(LineSizeProperty); }
            set { SetValue(LineSizeProperty, value); }
        }

        /// <summary>
        /// Ширина каждой ячейки слайсера.
        /// </summary>
        public double ButtonWidth
        {
            get { return (double)GetValue(ButtonWidthProperty); }
            set { SetValue(ButtonWidthProperty, value); }
        }

        
        /// <summary>
        /// Высота каждой ячейки слайсера.
        /// </summary>
        public double ButtonHeight
        {
            get { return (double)GetValue(ButtonHeightProperty); }
            set { SetValue(ButtonHeightProperty, value); }
        }

        /// <summary>
        /// No change callback is registered, so switching orientation changes only layout and
        /// reloads no data.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", 
                                        typeof (Orientation), 
                                        typeof (SlicerCtrl), 
                                        new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// The default of 1 matters because UpdateSlicerImpl divides 1000 by LineSize. A change
        /// re-creates the view over the existing source without new queries.
        /// </summary>
        public static readonly DependencyProperty LineSizeProperty =
            DependencyProperty.Register("LineSize",
                                        typeof(int), 
                                        typeof(SlicerCtrl), 
                                        new PropertyMetadata(1, OnLineSizeChanged));

        /// <summary>
        /// Default width is 150 pixels. The size dialog edits it in centimetres through
        /// PixelToCentimeterConverter.
        /// </summary>
        public static readonly DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth",
                                        typeof(double),
                                        typeof(SlicerCtrl), 
                                        new PropertyMetadata(150d));

        /// <summary>
        /// Default height is 32 pixels, edited the same way as ButtonWidth.
        /// </summary>
        public static readonly DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register("ButtonHeight",
                                        typeof(double),
                                        typeof(SlicerCtrl), 
                                        new PropertyMetadata(32d));

        /// <summary>
        /// Метод, который вызывается при изменении количества столбцов
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnLineSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SlicerCtrl)d).UpdateSlicer(false);
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so callers see items added by later page
        /// loads.
        /// </summary>
        public List<SlicerItem> SlicerItemCollection
        {
            get { return _slicerItemCollection; }
        }

        /// <summary>
        /// Also the live internal list. BuildResultSet joins its unique names in the order the
        /// items were selected.
        /// </summary>
        public List<SlicerItem> SelectedSlicerItemCollection
        {
            get { return _selectedItems; }
        }

        public string ResultSet
        {
            get { return _resultSet; }
            // The private setter compares strings first, so assigning the same set again raises no
            // ResultSetChanged.
            private set
            {
                if (_resultSet == value)
                    return;
                _resultSet = value;
                OnResultSetChanged();
            }
        }

        #endregion
        /// <summary>
        /// Инициализация
        /// </summary>
        private void Initialize()
        {
            // Resets to source order and leaves show-selected mode before the new configuration's
            // first query is built.
            _slicerCurrentSortingType = SlicerActionType.SortingDefault;
            _slicerShowSelectedMode = false;
            _propertiesLoading = false;
            _levelProperties = null;
            // Clearing the builder, its search set and the properties makes the next filter dialog
            // and queries use the current hierarchy.
            _filterBuilder = null;
            // With _filterSet cleared, SelectSet falls back to the whole level's MEMBERS set.
            _filterSet = null;
            // Detaching the old view keeps items of the previous configuration off screen until
            // UpdateSlicer sets a new source.
            ItemsHost.ItemsSource = null;
            Clear();
            // This call starts a level-properties load, because _levelProperties was set to null
            // above. The rebuild runs when that load completes.
            UpdateSlicer(true);
            InitHeaderLayuot();
            OnApplyTemplate();
        }
        /// <summary>
        /// Builds the paged source. The count query gives the total, and the page delegate is
        /// called with a start index and a count that are placed into SUBSET.
        /// </summary>
        private void InitCollectionSource(bool clearSelection = true)
        {
            // Nothing is built until a configuration exists.
            if (_olapConfiguration == null)
                return;
            // The selection is kept only when the caller passes false, which InitializeBySet does
            // after preselecting its explicit set.
            if (clearSelection)
            {
                ClearSelectedItems();
                ResultSet = string.Empty;
            }
            ResetSourceCollection();
            // The count query returns a single cell. Its value is converted to int as the total
            // number of members.
            Func<CellSetData, int> itemsCountSelector = c => Convert.ToInt32(c.Cells[0].Value.Value);
            // Each member on axis 0 becomes a SlicerItem. Members already loaded by
            // InitializeBySet reuse their existing selected item through CreateSlicerItem.
            Func<CellSetData, IList<SlicerItem>> itemsSelector = 
                c => c.Axes[0].Members.Values.Select(CreateSlicerItem).ToList();
            _sourceCollection = new ObservableMdxVirtualSourceCollection<SlicerItem>(
                OlapDataLoader,
                OlapConfiguration.ConnectionString,
                MdxQuerySlicerCount, 
                 (index, count) => MdxQueryDefault(_slicerCurrentSortingType, index, count),
                 itemsCountSelector,
                 itemsSelector,
                 1000
                 );
            // Subscribes so that IsWaiting follows the number of page requests still running.
            _sourceCollection.ActiveTaskCountChanged += SourceCollectionOnActiveTaskCountChanged;
        }

        /// <summary>
        /// Only detaches the handler. The old collection stays in _sourceCollection until
        /// InitCollectionSource replaces it.
        /// </summary>
        private void ResetSourceCollection()
        {
            if (_sourceCollection != null)
            {
                _sourceCollection.ActiveTaskCountChanged -= SourceCollectionOnActiveTaskCountChanged;
            }
        }

        private void SourceCollectionOnActiveTaskCountChanged(object sender, EventArgs eventArgs)
        {
            // The event may arrive off the UI thread, so IsWaiting, which also sets Cursor, is
            // assigned through the Dispatcher. For example, 2 running tasks give true and 0 give
            // false.
            Dispatcher.BeginInvoke(() => IsWaiting = _sourceCollection.ActiveTaskCount > 0);
        }

        /// <summary>
        /// IsSelected is set in the initializer before the handler is attached, so an item created
        /// already selected raises no selection change. Callers that preselect must add the item to
        /// _selectedItems themselves.
        /// </summary>
        private SlicerItem CreateSlicerItemImpl(MemberData m, bool isSelected = false)
        {
            var item = new SlicerItem(m, FormatTooltip(m))
            {
                IsSelected = isSelected,
            };
            _slicerItemCollection.Add(item);
            item.PropertyChanged += SlicerItemOnPropertyChanged;
            return item;
        }

        private SlicerItem CreateSlicerItem(MemberData m)
        {
            // Looks up the member's unique name in _explicItems first. A member from the explicit
            // set therefore shows up in pages as the same ticked instance instead of a fresh
            // unticked one.
            return _explicItems.GetValueOrDefault(m.UniqueName, null) ?? CreateSlicerItemImpl(m);
        }

        private void SlicerItemOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // ClearSelectedItems sets this flag while it unticks items in bulk.
            if (_disableSelectionNotifications)
            {
                return;
            }
            var sitem = (SlicerItem)sender;
            switch (propertyChangedEventArgs.PropertyName)
            {
                // Only IsSelected changes matter here. Other property names are ignored.
                case "IsSelected":
                    OnSlicerItemSelectionChanged(sitem);
                    break;
            }
        }

        /// <summary>
        /// Holds the items loaded from the set given to InitializeBySet, keyed by member unique
        /// name. It is emptied only when that set loads again.
        /// </summary>
        private readonly Dictionary<string, SlicerItem> _explicItems = new Dictionary<string, SlicerItem>();

        /// <summary>
        /// Устанавливает множество MDX запроса  
        /// </summary>
        /// <param name="set"></param>
        /// <param name="config"></param>
        /// <param name="showHeader"></param>
        public void Initialize(SlicerOlapConfiguration config, string set, bool showHeader = true)
        {
            // The configuration is stored directly, so Initialize() and its resets are not run on
            // this path.
            _olapConfiguration = config;
            labelSlicer.Visibility = showHeader ? Visibility.Visible : Visibility.Collapsed;
            ClearFilterButton.Visibility = showHeader ? Visibility.Visible : Visibility.Collapsed;
            // Both flags follow showHeader, so hiding the header also hides the button that clears
            // the filter.
            InitializeBySet(set);
        }

        public void InitializeBySet(string set)
        {
            // The old selection is dropped before ResultSet takes the new set, so _selectedItems
            // never mixes two sets.
            ClearSelectedItems();
            ResultSet = set;
            ItemsHost.ItemsSource = null;
            ResetSourceCollection();
            // With no configuration or an empty set, the method stops here with ItemsHost left
            // without a source.
            if (_olapConfiguration == null || String.IsNullOrEmpty(_resultSet))
                return;
            var config = _olapConfiguration.Value;
            // Doubled braces are literal braces in string.Format. For example, the set "[D].[A],
            // [D].[B]" yields "Select {[D].[A], [D].[B]} On 0 From " followed by the converted
            // cube name.
            var mdx = string.Format("Select {{{0}}} On 0 From {1}", _resultSet,
                OlapHelper.ConvertToQueryStyle(config.CubeName));

            var arg = CommandHelper.CreateMdxQueryArgs(config.ConnectionString, mdx);
            IsWaiting = true;
            OlapDataLoader.CreateLoadCellSetTask(arg).ContinueWith(t =>
            {
                // On failure the error is logged and no items are added. ResultSet still holds the
                // set string assigned above.
                if (t.Exception != null)
                {
                    IsWaiting = false;
                    LogManager.LogError(this, t.Exception);
                    return;
                }
                IsWaiting = false;
                _explicItems.Clear();
                // Each member of the set becomes a ticked item, registered both for reuse by page
                // loads and as part of the current selection.
                foreach (var q in t.Result.Axes[0].Members.Values.Select(m => CreateSlicerItemImpl(m, isSelected: true)))
                {
                    _explicItems[q.MemberData.UniqueName] = q;
                    _selectedItems.Add(q);
                }
                // Rebuilds the source without clearing, so the preselected items and the ResultSet
                // string survive the rebuild.
                UpdateSlicer(true, false);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
            
        /// <summary>
        /// Подпись слайсера
        /// </summary>
        private string CaptionSlicer 
        { 
            get
            {
                // The ?? guard covers an unset configuration, whose default struct has a null
                // LevelUniqueName.
                string caption = OlapHelper.ConvertToNormalStyle(OlapHelper.GetKEY(OlapConfiguration.LevelUniqueName ?? string.Empty));
                return caption;
            }
        }
        /// <summary>
        /// Устанавливает и возвращает загрузчик данных
        /// </summary>
        public IDataLoader OlapDataLoader
        {
            // Created lazily through the virtual GetDataLoader, so a subclass can supply another
            // loader.
            get { return _olapDataLoader ?? (_olapDataLoader = GetDataLoader()); }
            set
            {
                _olapDataLoader = value;
                // Assigning a loader rebuilds the source and clears the selection, but only once a
                // configuration is set.
                UpdateSlicer(true, true);
            }
        }
        public virtual ILogService LogManager
        {
            // Created lazily and given this control's Dispatcher.
            get { return _logManager ?? (_logManager = new DefaultLogManager(this.Dispatcher)); }
            set { _logManager = value; }
        }
        public SlicerOlapConfiguration OlapConfiguration
        {
            // Before any configuration is set, this returns a default struct, whose string fields
            // are null.
            get { return _olapConfiguration ?? default(SlicerOlapConfiguration); }
            set
            {
                // Unlike Initialize(config, set), this path resets sort order, mode, filter and
                // properties, then reloads everything.
                _olapConfiguration = value;
                Initialize();
            }
        }
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                // The cursor and PropertyChanged are touched only when the value actually changes.
                if (_isWaiting == value)
                    return;
                this.Cursor = value ? Cursors.Wait : Cursors.Arrow;
                _isWaiting = value;
                OnPropertyChanged("IsWaiting");
            }
        }

        /// <summary>
        /// Контекстное меню слайсера
        /// </summary>
        public ContextMenu ContextMenu
        {
            get
            {
                if (m_ContextMenu != null)
                    return m_ContextMenu;
                // The menu is built once and cached, and ContextMenuCreated fires only on that
                // first build.
                m_ContextMenu = CreateContextMenu();
                Raise_ContextMenuCreated();
                return m_ContextMenu;
            }
        }

        protected int PageSize
        {
            get { return 5; }
        }

        #region Элементы управления

        /// <summary>
        /// Override point for the loader used by OlapDataLoader when none has been assigned.
        /// </summary>
        protected virtual IDataLoader GetDataLoader()
        {
            return new Lanvafen.AgOlap.Service.OlapDataLoader();
        }

        private void Raise_ContextMenuCreated()
        {
            var handler = ContextMenuCreated;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Создает контекстное меню для слайсера
        /// </summary>
        /// <returns></returns>
        protected virtual ContextMenu CreateContextMenu()
        {
            // Every item carries its SlicerActionType in Tag, which ContextMenuItemClick switches
            // on. Items an override adds without such a Tag are ignored by that handler.
            var contextMenu = new ContextMenu();

            // Обновление данных
            var mi = new MenuItem
            {
                Header = Localization.PivotGrid_RefreshButton_ToolTip,
                Tag = SlicerActionType.Refresh,
                Icon = UriResources.Images.Refresh16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;
            contextMenu.Items.Add(new MenuItemSeparator());
            // Сортировка по возрастанию
            mi = new MenuItem
            {
                Header = Localization.ContextMenu_SortAscending,
                Tag = SlicerActionType.SortingAscending,
                Icon = UriResources.Images.SortAZ16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;
            // Сортировка по убыванию
            mi = new MenuItem
            {
                Header = Localization.ContextMenu_SortDescending,
                Tag = SlicerActionType.SortingDescending,
                Icon = UriResources.Images.SortZA16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;
            // Сортировка как в источнике данных
            mi = new MenuItem
            {
                Header = Localization.ContextMenu_SortAsDataSource,
                Tag = SlicerActionType.SortingDefault
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;

            contextMenu.Items.Add(new MenuItemSeparator());
            // Редактирование условий фильтрации слайсера
            mi = new MenuItem
            {
                Header = string.Format("{0}...", Localization.FilterBuilder_Caption),
                Tag = SlicerActionType.SettingFilter,
                Icon = UriResources.Images.ChangeFilter16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;

            contextMenu.Items.Add(new MenuItemSeparator());
            // Показать отмеченные элементы
            mi = new MenuItem
            {
                Header = Localization.ContextMenu_ShowSelected,
                Tag = SlicerActionType.ShowSelected
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;
             // Очистить выбор всех отмеченных элементов
            mi = new MenuItem
            {
                Header = Localization.ContextMenu_ClearSelected,
                Tag = SlicerActionType.Clear,
                Icon = UriResources.Images.CancelFilter16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;

            contextMenu.Items.Add(new MenuItemSeparator());
            // Настройки для получения данных
            mi = new MenuItem
            {
                Header = string.Format("{0}...", Localization.Slicer_Setting),
                Tag = SlicerActionType.SettingSlice,
                Icon = UriResources.Images.Properties16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;


            
            // Установить свойства отображения
            mi = new MenuItem
            {
                Header = string.Format("{0}...", Localization.ContextMenu_GridLayout_Setting),
                Tag = SlicerActionType.SettingGrid,
                Icon = UriResources.Images.GridLayoutSetting16
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;

            contextMenu.Items.Add(new MenuItemSeparator());
            // Ориентация контрола
            mi = new MenuItem
            {
                Header = Localization.ContextMenu_GridOrientation,
                Tag = SlicerActionType.ChangeDirection
            };
            contextMenu.Items.Add(mi);
            mi.Click += ContextMenuItemClick;            

            return contextMenu;
        }

        /// <summary>
        /// Обработчик нажатия на элемент контекстного меню
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuItemClick(object sender, EventArgs e)
        {
            var menuItem = sender as MenuItem;
            // Clicks from items without a SlicerActionType tag fall through without any action.
            if (menuItem == null || menuItem.Tag == null)
                return;

            if (!(menuItem.Tag is SlicerActionType))
                return;

            var mode = (SlicerActionType)menuItem.Tag;
            switch (mode)
            {
                case SlicerActionType.SortingAscending:
                case SlicerActionType.SortingDescending:
                case SlicerActionType.SortingDefault:
                    // The sort order is part of each page query, so the source is rebuilt. The
                    // default clearSelection also unticks the selected items and empties ResultSet.
                    _slicerCurrentSortingType = mode;
                    UpdateSlicer(true);
                    break;

                case SlicerActionType.Refresh:
                    // Re-creates the view over the existing source, so selection, sort order and
                    // mode all stay unchanged.
                    UpdateSlicer(false);
                    break;

                case SlicerActionType.ShowSelected:
                    ShowSelectedItems();
                    break;

                case SlicerActionType.Clear:
                    // Same path as the header's clear-filter button.
                    ClearSelection();
                    break;

                case SlicerActionType.SettingGrid:
                    SettingGridSlicer();
                    break;

                case SlicerActionType.SettingSlice:
                    SettingLoadDataSlicer();
                    break;

                case SlicerActionType.SettingFilter:
                    SettingFilterSlicer();
                    break;

                case SlicerActionType.ChangeDirection:
                    ChangeGridViewOrienration();
                    break;
            }
        }

        /// <summary>
        /// Устанавливает режим отображения выбранных в слайсере элементов
        /// </summary>
        private void ShowSelectedItems()
        {
            // With nothing selected, a warning is logged and the normal view stays in place.
            if (_selectedItems.Count == 0)
            {
                LogManager.LogWarning(this, Localization.Message_NoSelectedItems);
                return;
            }
            _slicerShowSelectedMode = true;
            // Passing false keeps the MDX source. UpdateSlicerImpl simply shows _selectedItems
            // instead of it.
            UpdateSlicer(false);
        }

        /// <summary>
        /// Меняет ориентацию контрола
        /// </summary>
        private void ChangeGridViewOrienration()
        {
            // Toggles the Orientation dependency property, which only affects layout.
            Orientation = Orientation == Orientation.Horizontal
                ? Orientation.Vertical
                : Orientation.Horizontal;
        }

        #endregion Элементы управления

        #region Private methods
        #region Загрузка свойств уровня

        /// <summary>
        /// Deserializes the level's property list from XML and drops the properties marked
        /// IsSystem. Null input or a deserialization error yields the shared DefaultProperties
        /// (Caption and Name). A list that becomes empty after filtering is returned empty.
        /// </summary>
        private List<LevelPropertyInfo> LoadProperties(string data)
        {
            try
            {
                List<LevelPropertyInfo> properties = (data != null)
                    ? data.XmlStr2Obj<List<LevelPropertyInfo>>()
                    : null;

                return properties != null
                    ? properties.Where((prop) => !prop.IsSystem).ToList()
                    : DefaultProperties;
            }
            catch (Exception ex)
            {
                LogManager.LogError(this, ex);
            }

            return DefaultProperties;
        } 

        /// <summary>
        /// While a load is in flight, later calls return at once and their callback never runs.
        /// Properties are fetched once per configuration; Initialize() sets them to null to force a
        /// new load. The callback runs on the caller's synchronization context, since it updates
        /// ItemsHost.
        /// </summary>
        private void EnsureLevelPropertiesLoaded(Action invokeWhenReady)
        {
            // The callback of such a dropped call is never run later.
            if (_propertiesLoading)
                return;
            if (_levelProperties != null)
            {
                invokeWhenReady();
                return;
            }
            // The flag goes up before the request, so any UpdateSlicer made while the request runs
            // is dropped.
            _propertiesLoading = true;
            // Получение свойств уровня
            var args = CommandHelper.CreateLoadLevelPropertiesArgs(OlapConfiguration.ConnectionString,
                OlapConfiguration.CubeName, string.Empty, OlapConfiguration.HierarchyUniqueName, string.Empty);
            OlapDataLoader.CreateLoadTask(args).ContinueWith(
                t =>
                {
                    // A faulted or cancelled task passes null, which LoadProperties turns into
                    // DefaultProperties. So the callback still runs and the slicer still loads.
                    _levelProperties = LoadProperties(t.Status == TaskStatus.RanToCompletion ? t.Result : null);
                    // The flag is cleared before the callback, so a callback that calls
                    // UpdateSlicer again finds the properties ready.
                    _propertiesLoading = false;
                    invokeWhenReady();
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        #endregion

        #region Построение запросов

        /// <summary>
        /// Qualifies each level property with the hierarchy. For example, DefaultProperties on
        /// "[Date].[Calendar]" gives "[Date].[Calendar].[Caption], [Date].[Calendar].[Name]". The
        /// result is empty when no properties are loaded.
        /// </summary>
        private string MdxExprProperties()
        {
            string mdxExprProperties = string.Empty;

            if (_levelProperties != null)
            {
                mdxExprProperties =
                    string.Join(", ",
                     _levelProperties.Select(
                      (prop) => string.Format("{0}.[{1}]",
                      OlapConfiguration.HierarchyUniqueName, prop.Name)).ToArray());
            }

            return mdxExprProperties;
        }

        private string MdxQuerySlicerCount()
        {
            var mdxql = new StringBuilder();
            // Defines a calculated measure equal to the size of SelectSet, so the server returns
            // the member count as a single cell value.
            mdxql.AppendFormat("WITH \r\n MEMBER [Measures].__ROslicermembercount as {0}.Count", SelectSet);
            // CELL PROPERTIES VALUE limits the returned cell to its value, which
            // itemsCountSelector reads as the total.
            mdxql.AppendFormat("\r\n SELECT {0} ON 0 FROM {1} CELL PROPERTIES VALUE", 
                "{[Measures].__ROslicermembercount}", CubeName);
            return mdxql.ToString();
        }

        private string CubeName
        {
            get { return OlapHelper.ConvertToQueryStyle(OlapConfiguration.CubeName); }
        }

        private string SelectSet
        {
            get
            {
                // A filter built in the filter dialog replaces the whole level. Otherwise the set
                // is the level's MEMBERS, for example "[Date].[Year].MEMBERS".
                if (!string.IsNullOrEmpty(_filterSet))
                    return _filterSet;
                return string.Format("{0}.MEMBERS", OlapConfiguration.LevelUniqueName);
            }
        }
        /// <summary>
        /// MDX SUBSET is zero-based. For example, startIndex 2000 and count 1000 ask for the 2001st
        /// through 3000th members of the ordered set.
        /// </summary>
        private string MdxQueryDefault(SlicerActionType order, int startIndex, int count)
        {
            var mdxExprProperties = MdxExprProperties();
            var mdxDimensionProperties = string.Empty;

            if (!string.IsNullOrEmpty(mdxExprProperties))
            {
                // Asks the server to return the loaded level properties with each member on the
                // axis.
                mdxDimensionProperties = string.Format("DIMENSION PROPERTIES {0}", mdxExprProperties);
            }

            var mdxStrBuilder = new StringBuilder();
            switch (order)
            {
                case SlicerActionType.SortingAscending:
                case SlicerActionType.SortingDescending:
                    // BASC and BDESC sort by caption across the whole set, ignoring the hierarchy.
                    // Format slots 5 and 6 carry the page's start index and count.
                    mdxStrBuilder.AppendFormat(@"SELECT SUBSET(ORDER({0}, {1}.MEMBER_CAPTION, {2}), {5}, {6}) {3} ON 0 FROM {4}",
                        SelectSet, OlapConfiguration.HierarchyUniqueName,
                        (order == SlicerActionType.SortingAscending ? "BASC" : "BDESC"),
                        mdxDimensionProperties, CubeName, startIndex, count);
                    break;

                case SlicerActionType.SortingDefault:
                    // Source order keeps the members as SelectSet returns them, with only the page
                    // cut applied.
                    mdxStrBuilder.AppendFormat(@"SELECT SUBSET({0}, {3}, {4}) {1} ON 0 FROM {2}", SelectSet, mdxDimensionProperties, CubeName, startIndex, count);
                    break;
            }
            return mdxStrBuilder.ToString();
        }

        /// <summary>
        /// Формирует строку для всплывающей подсказки
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        private string FormatTooltip(MemberData member)
        {
            // Builds three lines, each from a localized format: unique name, level and hierarchy.
            // The tooltip is fixed when the item is created.
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(Localization.Tooltip_UniqueName, member.UniqueName));
            sb.AppendLine(string.Format(Localization.Tooltip_Level, member.LevelName));
            sb.AppendLine(string.Format(Localization.Tooltip_Hierarchy, member.HierarchyUniqueName));
            return sb.ToString();
        }

        /// <summary>
        /// Формирует текст со свойствами элемента
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        private StringBuilder PropertiesText(MemberData member)
        {
            var sb = new StringBuilder();
            // These names are skipped because they are not written as extra property lines.
            var exceptProperties = new List<string> { "Caption", "Name", "UniqueName" };
            if (_levelProperties != null)
            {
                foreach (var lp in _levelProperties)
                {
                    if (exceptProperties.Contains(lp.Name))
                        continue;
                    // For a system property, this reduces to skipping it unless its name starts
                    // with "key" in any case, or it is CUSTOM_ROLLUP or UNARY_OPERATOR. Non-system
                    // properties always pass.
                    if (lp.IsSystem && !(lp.IsSystem && lp.Name.ToLower().StartsWith("key") || (lp.IsSystem && lp.Name == "CUSTOM_ROLLUP" || lp.IsSystem && lp.Name == "UNARY_OPERATOR")))
                        continue;
                    PropertyData pd = member.GetMemberProperty(lp.Name);
                    // Writes one "Name | Value" line per property, for example "Population | 100".
                    // A property the member lacks gives an empty value after the bar.
                    sb.AppendLine(string.Format("{0} | {1}", lp.Name, (pd == null) ? string.Empty : pd.Value));
                }
            }
            return sb;
        }

        #endregion

        #region SlicerSourceCollection

        
        #region Indexed

        /// <summary>
        /// Обновляет кнтрол слайсера
        /// </summary>
        /// <param name="rebuildCollectionSource">Указывает, надо ли заново заполнять коллекцию данных</param>
        /// <param name="clearSelection"></param>
        private void UpdateSlicer(bool rebuildCollectionSource, bool clearSelection = true)
        {
            // Without a configuration there is nothing to query, and the properties load is not
            // started.
            if (!_olapConfiguration.HasValue)
                return;
            // The actual rebuild waits until the level properties exist, because page queries
            // include them as DIMENSION PROPERTIES.
            EnsureLevelPropertiesLoaded(() => UpdateSlicerImpl(rebuildCollectionSource, clearSelection));
        }
        private void UpdateSlicerImpl(bool rebuildCollectionSource, bool clearSelection)
        {
            // A missing source is built even when no rebuild was asked for. This covers the first
            // refresh after a configuration.
            if (rebuildCollectionSource || _sourceCollection == null)
                InitCollectionSource(clearSelection);
            if (_slicerShowSelectedMode)
            {
                // Wraps the current _selectedItems in an enumerable source grouped by LineSize, so
                // this view does not query the server.
                var selectedSource = new VirtualLineListSource<SlicerItem>(
                        new EnumerableSourceCollection<SlicerItem>(_selectedItems), LineSize);
                // The second argument is 1000 / LineSize by integer division. For example,
                // LineSize 3 gives 333, so LineSize must not be 0.
                ItemsHost.ItemsSource = new VirtualListView<List<SlicerItem>>(new VirtualList<List<SlicerItem>>(selectedSource, 1000 / LineSize));
            }
            else
            {
                // The normal view reads the MDX source through the same LineSize grouping.
                var source = new VirtualLineListSource<SlicerItem>(_sourceCollection, LineSize);
                ItemsHost.ItemsSource = new VirtualListView<List<SlicerItem>>(new VirtualList<List<SlicerItem>>(source, 1000 / LineSize));
            }
        } 
        #endregion

        private void InitHeaderLayuot()
        {
            // Sets the header text from the configured level's unique name.
            labelSlicer.Text = CaptionSlicer;
        }
        #endregion

        private void UpdateSlicerLabelText()
        {
            labelSlicer.Text = CaptionSlicer;
        }

        #endregion

        /// <summary>
        /// MDX set produced by the filter dialog. Once set, it replaces the level's MEMBERS in
        /// every count and page query until Initialize() clears it.
        /// </summary>
        private string _filterSet;

        private void ClearFilterButtonClick(object sender, RoutedEventArgs e)
        {
            ClearSelection();
        }

        #region Events

        public event EventHandler ResultSetChanged;

        public event EventHandler ContextMenuCreated;
        #endregion

        protected virtual void OnResultSetChanged()
        {
            // Raised synchronously from the ResultSet setter, whenever the selection, a clear or a
            // new set changes the string.
            var handler = ResultSetChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnSlicerItemSelectionChanged(SlicerItem slicerItem)
        {
            // Keeps _selectedItems in the order items were ticked, which is the order
            // BuildResultSet writes.
            if (slicerItem.IsSelected)
            {
                _selectedItems.Add(slicerItem);
            }
            else
            {
                _selectedItems.Remove(slicerItem);
            }
            BuildResultSet();
        }

        private void BuildResultSet()
        {
            // Joins the unique names with ", ". For example, [D].[A] and [D].[B] give "[D].[A],
            // [D].[B]". An empty selection gives an empty string.
            ResultSet = string.Join(", ", SelectedSlicerItemCollection.Select(i => i.MemberData.UniqueName));
        }

        public void ClearSelection()
        {
            // Unticks and forgets all items with notifications suppressed, so ResultSet is set
            // once below instead of per item.
            ClearSelectedItems();
            ResultSet = string.Empty;
            // Leaving show-selected mode switches the view back to the MDX source, without any new
            // queries.
            if (_slicerShowSelectedMode)
            {
                _slicerShowSelectedMode = false;
                UpdateSlicer(false);
            }
            UpdateSlicerLabelText();
        }

        private void ClearSelectedItems()
        {
            // Without this flag, each unticked item would call OnSlicerItemSelectionChanged, which
            // removes it from the list being enumerated here and would break the foreach.
            _disableSelectionNotifications = true;
            foreach (var item in _selectedItems)
            {
                item.IsSelected = false;
            }
            _disableSelectionNotifications = false;
            // The list is emptied after the loop, since the loop itself must not change it.
            _selectedItems.Clear();
        }

        #region Окна установки свойств слайсера

        /// <summary>
        /// Установка свойств внешнего вида слайсера
        /// </summary> 
        private void SettingGridSlicer()
        {
            // Opens the size dialog. Changes are applied to the slicer while the values are
            // edited, not on OK.
            var dlg = new FloatingWindow
                          {
                              Title = Localization.GridLayout_SizeSetting,
                              WindowStartupLocation = WindowStartupLocation.Manual,
                              Buttons = CommonWindowButtons.OkCancelButtons,
                              MinHeight = 196,
                              MinWidth = 425,
                              Height = 196,
                              Width = 425
                          };

            // The close handler detaches the value handlers whatever DialogResult the dialog ends
            // with.
            dlg.Closed += _dlg_DialogClosed;

            var settingGridSizeControl = new SlicerSizeSettingControl
                                      {
                                         Margin = new Thickness(0, 0, 0, 0), 
                                         BorderBrush = new SolidColorBrush(Colors.Black) 
                                      };
            // The editors work in centimetres, so the current pixel sizes are converted for
            // display and converted back in the handlers.
            settingGridSizeControl.buttonHeight.Value = PixelToCentimeterConverter.PxToCm(ButtonHeight);
            settingGridSizeControl.buttonWidth.Value = PixelToCentimeterConverter.PxToCm(ButtonWidth);
            settingGridSizeControl.columnsNumber.Value = LineSize;
            // Each editor change writes straight to the matching dependency property. A LineSize
            // change reloads the view through OnLineSizeChanged.
            settingGridSizeControl.columnsNumber.ValueChanging += ColumnsNumberOnValueChanging;
            settingGridSizeControl.buttonHeight.ValueChanging += ButtonHieghtOnValueChanging;
            settingGridSizeControl.buttonWidth.ValueChanging += ButtonWidthOnValueChanging;
            dlg.Content = settingGridSizeControl;
            dlg.ShowDialog();
        }

        void _dlg_DialogClosed(object sender, EventArgs e)
        {
            var window = (FloatingWindow)sender;
            var settingGridSizeControl = (SlicerSizeSettingControl)window.Content;
            // Detaching the handlers and emptying Content stops the closed dialog's editors from
            // keeping this slicer reachable.
            settingGridSizeControl.columnsNumber.ValueChanging -= ColumnsNumberOnValueChanging;
            settingGridSizeControl.buttonHeight.ValueChanging -= ButtonHieghtOnValueChanging;
            settingGridSizeControl.buttonWidth.ValueChanging -= ButtonWidthOnValueChanging;
            window.Closed -= _dlg_DialogClosed;
            ((FloatingWindow)sender).Content = null;
        }

        private void ButtonWidthOnValueChanging(object sender, PropertyChangingEventArgsXm<double> e)
        {
            ButtonWidth = PixelToCentimeterConverter.CmToPx(e.NewValue);
        }

        private void ButtonHieghtOnValueChanging(object sender, PropertyChangingEventArgsXm<double> e)
        {
            ButtonHeight = PixelToCentimeterConverter.CmToPx(e.NewValue);
        }

        private void ColumnsNumberOnValueChanging(object sender, PropertyChangingEventArgsXm<double> e)
        {
            // Clamps the column count to at least 1, because UpdateSlicerImpl divides by LineSize.
            // For example, 0 becomes 1 and 3.7 becomes 3.
            LineSize = Math.Max(1, (int)e.NewValue);
        }

        #endregion Окна установки свойств слайсера

        #region Установка свойств для получения данных

        private void SettingLoadDataSlicer()
        {
            // The settings dialog lists the level properties, so it opens only after they are
            // loaded. A call made during an ongoing load opens nothing.
            EnsureLevelPropertiesLoaded(SettingLoadDataSlicerImpl);
        }

        private void SettingLoadDataSlicerImpl()
        {
            var dlg = new FloatingWindow
                          {
                              Title = Localization.Slicer_Setting,
                              WindowStartupLocation = WindowStartupLocation.Manual,
                              Buttons = CommonWindowButtons.OkCancelButtons,
                              MinHeight = 220,
                              MinWidth = 400,
                              Height = 220,
                              Width = 400
                          };

            var settingLoadDataControl = new SlicerLoadDataSettingControl
                                      {
                                          Margin = new Thickness(0, 0, 0, 0),
                                          BorderBrush = new SolidColorBrush(Colors.Black),
                                      };
            // The dialog receives the same list object that the queries use.
            settingLoadDataControl.Initialize(_levelProperties);
            dlg.Content = settingLoadDataControl;
            dlg.ShowDialog();
        }

        #endregion

        #region Construct filters by select memebers

        private FilterBuilderConditionsControl _filterBuilder;


        /// <summary>
        /// Установка дополнительного фильтра для отображения элементов в слайсере,
        /// используя конструктор фильтров
        /// </summary>
        private void SettingFilterSlicer()
        {
            // The builder is created once and reused, so earlier conditions reappear until
            // Initialize() sets it to null.
            if (_filterBuilder == null)
            {
                _filterBuilder = new FilterBuilderConditionsControl
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    BorderBrush = new SolidColorBrush(Colors.Black),
                };
                // The builder is given the level properties as they are when it is first created.
                _filterBuilder.Initialize(_levelProperties);
            }
            var dlg = new FloatingWindow
                          {
                              Title = Localization.FilterBuilder_Caption,
                              WindowStartupLocation = WindowStartupLocation.Manual,
                              Buttons = CommonWindowButtons.OkCancelButtons,
                              MinHeight = 300,
                              MinWidth = 500,
                              Height = 400,
                              Width = 500,
                              Content = _filterBuilder
                          };

            // The result is read when the dialog closes, and both OK and Cancel end up in the same
            // handler.
            dlg.Closed += SlicerFilterSettingDialogOkButtonClick;
            dlg.ShowDialog();
        }

        private void SlicerFilterSettingDialogOkButtonClick(object sender, EventArgs e)
        {
            var dlg = (FloatingWindow)sender;
            try
            {
                // Only OK applies the filter. Cancel just releases the builder in the finally
                // block.
                if (!(dlg.DialogResult ?? false))
                    return;
                var fBuilder = (FilterBuilderConditionsControl)dlg.Content;

                FilterOperationBase filter = fBuilder.GetFilter();

                var qp = new QueryProvider
                {
                    Cube = OlapConfiguration.CubeName,
                    SubCube = string.Empty,
                    HierarchyUniqueName = OlapConfiguration.HierarchyUniqueName,
                    LevelUniqueName = OlapConfiguration.LevelUniqueName,
                    UseCalculatedMembers = false
                };

                // Turns the builder's conditions into an MDX set over the configured level.
                // SelectSet then uses this set instead of the level's MEMBERS.
                _filterSet = qp.BuildSet_QuerySearchCondition(OlapConfiguration.LevelUniqueName, filter);
                // Clear resets sort and selection before the rebuild, so the filtered list starts
                // in source order with nothing ticked.
                Clear();
                UpdateSlicer(true);
            }
            finally
            {
                // Removing the builder from this dialog frees it to be the content of the next
                // filter dialog, since an element can have only one parent.
                dlg.Content = null;
                dlg.Closed -= SlicerFilterSettingDialogOkButtonClick;
            }
        }

        #endregion

        /// <summary>
        /// Разрушитает контрол
        /// </summary>
        public void Dispose()
        {
            // Releases the loaded properties and the cached context menu. The control can still be
            // reconfigured afterwards, which triggers a new properties load.
            if (_levelProperties != null)
            {
                // The shared DefaultProperties list is let go, not emptied.
                if (_levelProperties != DefaultProperties)
                    _levelProperties.Clear();
                // Setting the field to null forces the next UpdateSlicer to load the properties
                // again.
                _levelProperties = null;
            }
            if (m_ContextMenu != null)
            {
                // Emptying Items drops the menu's references to its items, whose Click handlers
                // point back to this control.
                m_ContextMenu.Items.Clear();
                m_ContextMenu = null;
            }
        }

        /// <summary>
        /// Очистить контрол
        /// </summary>
        private void Clear()
        {
            // Resets sort order and show-selected mode, unticks the selected items and empties
            // ResultSet.
            _slicerCurrentSortingType = SlicerActionType.SortingDefault;
            // Callers follow this with UpdateSlicer, because this method changes no view itself.
            _slicerShowSelectedMode = false;
            ClearSelectedItems();
            ResultSet = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raised for IsWaiting, which bindings can use to show loading.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
