/*
 * Hosts an editable OLAP pivot grid. It builds the grid's structure from configured row, column
 * and third-axis MDX sets, runs queries through a session command provider, and feeds the merged
 * cell sets into the grid controller. Edits collect in an UpdateSource, which also drives whether
 * the save, recalculate and cancel commands can run; those operations push updates, commit or roll
 * back on the server and then reload data. A lock counter disables the control while such
 * asynchronous work is in flight. The public constructor must run first, then OnApplyTemplate
 * (which binds the named template parts), then Initialization; a debounced search over header
 * captions runs alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Exceptions;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.PivotEditor;
using Lanvafen.Olap.Mdx;
using garsaNex.Core.Extensions;
using garsaNex.Core.Monads;
using garsaNex.XamlCore;
using garsaNex.XamlCore.CommandCore;
using garsaNex.XamlCore.Interactivity;
using garsaNex.XamlCore.PropertyCore;
using garsaNex.XamlCore.Theming;
using garsaNex.UI;
using garsaNex.UI.Panels.TablePanel;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL.CustomException;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Data;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using ICellRangeProvider = Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable.ICellRangeProvider;

    /// <summary>
    /// Editor control that owns the query pipeline, the pending-change state and the toolbar
    /// commands, and wraps a PivotEditorGrid taken from its control template.
    /// </summary>
    public class PivotEditorCntrl : Control, IDisposable
    {
        /// <summary>
        /// No default value is passed, so the property starts as false. Its change callback shows
        /// or collapses the find panel via UpdateProperty, which reads _findPanel; that field is
        /// only assigned in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty IsSearchPanelVisibleProperty = DependencyProperty.Register(
            "IsSearchPanelVisible",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(OnIsShowSearchPanelChanged));

        /// <summary>
        /// Every change is forwarded to the inner grid by OnIsReadonlyChanged. That method
        /// dereferences _pivotTable, so the template must already be applied when the value
        /// changes.
        /// </summary>
        public static readonly DependencyProperty IsReadonlyProperty = DependencyProperty.Register("IsReadonly",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(false, DP.Callback<PivotEditorCntrl>(p => p.OnIsReadonlyChanged, false)));

        /// <summary>
        /// The Show* properties have no change callbacks here; they only store a flag. Recalculate,
        /// add-rows and toolbar default to false, while save, cancel, export, group-members, search
        /// and fix-area default to true.
        /// </summary>
        public static readonly DependencyProperty ShowRecalculateButtonProperty = DependencyProperty.Register(
            "ShowRecalculateButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ShowAddRowsButtonProperty = DependencyProperty.Register("ShowAddRowsButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty ShowSaveButtonProperty = DependencyProperty.Register("ShowSaveButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowCancelButtonProperty = DependencyProperty.Register("ShowCancelButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowExportToExcelButtonProperty =
            DependencyProperty.Register(
                "ShowExportToExcelButton",
                typeof(bool),
                typeof(PivotEditorCntrl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty ShowGroupMembersButtonProperty = DependencyProperty.Register(
            "ShowGroupMembersButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowSearchButtonProperty = DependencyProperty.Register(
            "ShowSearchButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowFixAreaButtonProperty = DependencyProperty.Register(
            "ShowFixAreaButton",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(true));

        public static readonly DependencyProperty ShowToolBarProperty = DependencyProperty.Register(
            "ShowToolBar",
            typeof(bool),
            typeof(PivotEditorCntrl),
            new PropertyMetadata(false));

        //Const
        private const int AdomdStructError = -1056309094;
        private const int AdomdCommitBlock = -1055064059;

        //Design variable
        private readonly ICommand _exportToExcelCommand;
        /// <summary>
        /// Set from the settings in the constructor and replaced by an empty array when the
        /// settings hold none, so it is never null.
        /// </summary>
        private readonly CalculatedMemberDesign[] _calculatedMemberDesigns;
        /// <summary>
        /// Together with _canModifyRows, this picks which of the four structure-building paths
        /// GenerateStructure takes and which query OnObsoleteDataOccurred builds.
        /// </summary>
        private readonly bool _canModifyColumns;
        private readonly bool _canModifyRows;
        /// <summary>
        /// Replaced by an empty sequence when the settings give null, so grouping in
        /// ShowCustomPropsWithDesignMode never sees null.
        /// </summary>
        private readonly IEnumerable<CustomPropertyDesign> _customProps;
        /// <summary>
        /// Factory that takes a control and returns a data loader. The constructor calls it once
        /// with this control to give CubeMetaDataController its loader.
        /// </summary>
        private readonly Func<Control, IDataLoader> _dataLoaderProvider;
        /// <summary>
        /// Wraps the configured logger (or the dummy one) in PivotEditorLogService, so each inner
        /// exception of an AggregateException is logged as a separate entry.
        /// </summary>
        private readonly ILogService _logService;
        /// <summary>
        /// Like _subCubeProvider, it falls back to DummySubSelectProvider.Instance when the
        /// settings leave it null.
        /// </summary>
        private readonly ISubSelectProvider _newItemsSubCubeProvider;
        private readonly IParamsProvider _paramsProvider;
        private readonly PivotEditorFormGridController _pivotEditorFormGridController;
        private readonly List<SetToHierarchyForQueryDesign> _setToHierarachyCollection; //Грани для которых заданы множества
        private readonly List<SetToHierarchyForSubCubeDesign> _setToHierarchyForSubCube; //Измерения для вложенных множеств
        private readonly ISlicerProvider _slicer;
        private readonly IStorageManager _storageManager;
        private readonly ISubSelectProvider _subCubeProvider;
        private readonly string _tempateUpdateScript;
        private readonly IUIService _uiService;
        /// <summary>
        /// Never null: the constructor substitutes an empty list when the settings give none.
        /// </summary>
        private readonly List<string> _unmodifiedHierarchies; //измерения которые не будут участвовать в MDX-запросе
        /// <summary>
        /// Built in the constructor from the same MdxGenerator, command provider, set designs and
        /// default members that this control uses. It also receives PivotGridMetaData.UpdateData as
        /// its refresh delegate.
        /// </summary>
        private readonly UpdateSkeletonManager _updateSkeletonManager;
        /// <summary>
        /// Written through the CubeName setter, which also pushes the new name into MdxGenerator
        /// and CubeMetaDataController.
        /// </summary>
        private string _cubeName;

        /// <summary>
        /// The search hit that is highlighted and scrolled into view. UpdateCurrentSearchResult
        /// clears its highlight before moving to another hit.
        /// </summary>
        private PivotEditorGridMemberCellRange _currentSearchResult;
        /// <summary>
        /// Created lazily by the OriginalStructureGenerator property on first use.
        /// </summary>
        private OriginalStructureGenerator _originalStructureGenerator;
        /// <summary>
        /// _set3Axis, _setColumns and _setRows hold the MDX set texts for the three axes. The
        /// constructor fills them from the settings, and UpdateStructure replaces them.
        /// </summary>
        private string _set3Axis;
        private string _setColumns;
        private string _setRows;
        /// <summary>
        /// Null until OnApplyTemplate runs. Many members dereference it without a check, so they
        /// require the template to be applied.
        /// </summary>
        internal PivotEditorGrid _pivotTable;
        private TextBox _searchBox;
        private ToggleButton _searchButton;
        private StackPanel _toolBarPanel;
        private StackPanel _findPanel;
        /// <summary>
        /// Filled by UpdateSearchResult, with column-header ranges first and row-header ranges
        /// after them. _searchIndex points into this list.
        /// </summary>
        private readonly List<PivotEditorGridMemberCellRange> _searchResult = new List<PivotEditorGridMemberCellRange>();
        private readonly PivotEditorSizeDefinition _sizeDefinition = new PivotEditorSizeDefinition();
        /// <summary>
        /// Debounces typing in the search box. Each text change restarts it, and its tick runs the
        /// search once.
        /// </summary>
        private readonly DispatcherTimer _updateSearchResultTimer = new DispatcherTimer();
        private bool _groupMembers = true;
        /// <summary>
        /// The value -1 means there is no current hit; ElementAtOrDefault then yields null.
        /// </summary>
        private int _searchIndex = -1;
        /// <summary>
        /// Cached fixed-area member names. They keep values set before the template exists, and
        /// OnApplyTemplate copies them into the grid.
        /// </summary>
        private string _fixedRowMemberUniqueName;
        private string _fixedColumnMemberUniqueName;
        protected readonly PivotEditorGridMemberStyleProvider RowStyleProvider = new PivotEditorGridMemberStyleProvider();
        protected readonly PivotEditorGridMemberStyleProvider ColumnStyleProvider = new PivotEditorGridMemberStyleProvider();
        protected readonly PivotEditorGridCellStyleProvider CellStyleProvider = new PivotEditorGridCellStyleProvider();
        private readonly PivotEditorOptions _pivotEditorOptions = new PivotEditorOptions();
        /// <summary>
        /// Guards _lockCount, since Lock and Unlock are called from task continuations that may run
        /// off the UI thread.
        /// </summary>
        private readonly object _isEnabledLock = new object();
        private readonly garsaNex.XamlCore.CommandCore.RelayCommand _cancelCommand;
        private readonly garsaNex.XamlCore.CommandCore.RelayCommand _saveCommand;
        private readonly garsaNex.XamlCore.CommandCore.RelayCommand _recalculateCommand;
        private ToggleButton _fixAreaButton;
        private List<HieararchyDefaultMember> _hierarchyDefaultMembers;
        /// <summary>
        /// Shared setup for the public constructor. It registers the style manager and options as
        /// services on the grid controller, wires the search debounce timer, and creates the three
        /// relay commands whose CanExecute reads UpdateSource.
        /// </summary>
        private PivotEditorCntrl(PivotEditorFormGridController controller)
        {
            DefaultStyleKey = typeof(PivotEditorCntrl);
            // 100 ms debounce: the search runs only after the text has stayed unchanged for that
            // long.
            _updateSearchResultTimer.Interval = TimeSpan.FromMilliseconds(100d);
            _updateSearchResultTimer.Tick += UpdateSearchResultTimerOnTick;

            // This must precede the next statement, because the Controller property just returns
            // this field. A null controller argument is replaced by a new
            // PivotEditorFormGridController.
            _pivotEditorFormGridController = controller ?? new PivotEditorFormGridController();

            // An explicit cast, so the controller's ServiceProvider must be a
            // PivotEditorServiceProvider or an InvalidCastException is thrown.
            var pivotEditorServiceProvider = (PivotEditorServiceProvider)Controller.ServiceProvider;
            pivotEditorServiceProvider.RegisterService<IPivotEditorGridStyleManager>(
                new PivotEditorGridStyleManager(ColumnStyleProvider, RowStyleProvider, CellStyleProvider));
            pivotEditorServiceProvider.RegisterService<IPivotEditorOptions>(_pivotEditorOptions);

            Controller.GroupMembers = true;
            Controller.SizeDefinition = _sizeDefinition;
            // Each time the grid controller finishes initializing, search highlights are
            // recomputed against the new header cells.
            _pivotEditorFormGridController.Initialized += OnPivotControllerInitialized;
            CanEditComments = true;
            UseCellIsUpdateable = true;
            _cancelCommand = new garsaNex.XamlCore.CommandCore.RelayCommand(Cancel, CanExecuteCancel);
            _saveCommand = new garsaNex.XamlCore.CommandCore.RelayCommand(Save, CanExecuteSave);
            _recalculateCommand = new garsaNex.XamlCore.CommandCore.RelayCommand(Recalculate, CanExecuteRecalculate);
        }

        /// <summary>
        /// Copies the settings into fields and fills the optional services with dummy instances. It
        /// then builds the generator, controllers and update pipeline in dependency order:
        /// UpdateSource before CommandProvider, and MdxGenerator before CustomPropsController and
        /// _updateSkeletonManager. Both settings and settings.FuncNewOlapDataLoader must be
        /// non-null, because the delegate is invoked directly.
        /// </summary>
        public PivotEditorCntrl(PivotEditorSettingsControl settings,
            ICommand exportToExcelCommand,
            PivotEditorFormGridController controller = null)
            : this(controller)
        {
            _exportToExcelCommand = exportToExcelCommand;
            CommentManager = settings.CommentManager;
            Connection = settings.Connection;
            // This has to be assigned before the UpdateSource and MdxGenerator constructors, which
            // read it through the CubeName getter. The CubeName setter is not used here, because
            // MdxGenerator is still null at this point.
            _cubeName = settings.CubeName;
            _setColumns = settings.SetColumns;
            _setRows = settings.SetRows;
            _set3Axis = settings.Set3Axis;
            _tempateUpdateScript = settings.TemplateUpdateScript;
            _canModifyRows = settings.CanModifyRows;
            _canModifyColumns = settings.CanModifyColumns;
            _subCubeProvider = settings.SubCube ?? DummySubSelectProvider.Instance;
            _newItemsSubCubeProvider = settings.NewItemsSubCube ?? DummySubSelectProvider.Instance;
            _slicer = settings.Slicer ?? DummySlicerProvider.Instance;
            _dataLoaderProvider = settings.FuncNewOlapDataLoader;
            _storageManager = settings.StorageManager;
            _customProps = settings.CustomProperties ?? Enumerable.Empty<CustomPropertyDesign>();
            _setToHierarachyCollection = settings.SetToHierarachyCollection;
            _setToHierarchyForSubCube = settings.SetToHierarchyForSubCube;
            _hierarchyDefaultMembers = settings.HieararchyDefaultMembers;
            _logService = new PivotEditorLogService(settings.LogService ?? DummyLogService.Instance);
            _uiService = settings.UiService ?? DummyUIService.Instance;
            _paramsProvider = settings.ParamsProvider ?? DummyParamsProvider.Instance;
            // Pending cell updates for the cube are tracked here. Its Update event later refreshes
            // the command states.
            UpdateSource = new UpdateSource(CubeName, _slicer, _paramsProvider, _tempateUpdateScript);
            // Session-level command provider that wraps the configured MDX provider together with
            // the UpdateSource. Select, Update, Save and Cancel all go through it.
            CommandProvider = new SessionCommandProvider(settings.MdxCommandProvider, UpdateSource);
            ShowToolBar = settings.IsShowToolBar;
            PivotGridMetaData = new PivotGridMetaData();
            // Metadata signals stale axes through this event. The handler builds and runs the
            // matching query, and Dispose detaches it.
            PivotGridMetaData.ObsoleteDataOccurred += OnObsoleteDataOccurred;
            _calculatedMemberDesigns = settings.CalculatedMembers != null
                ? settings.CalculatedMembers.ToArray()
                : new CalculatedMemberDesign[0];
            // The generator receives the same sub-cube, slicer and calculated-member designs that
            // this control keeps, so the queries it builds match the stored configuration.
            MdxGenerator = new MdxGenerator(CubeName, _subCubeProvider, _slicer, _calculatedMemberDesigns, settings.SetToHierarchyForSubCube);

            CustomPropsController = new CustomPropertiesController(MdxGenerator, CommandProvider, _logService);
            CustomPropsController.DisplayedCustomPropertiesUpdated += OnDisplayedCustomPropertiesUpdated;
            // The loader comes from settings.FuncNewOlapDataLoader rather than
            // _dataLoaderProvider, but both hold the same delegate.
            CubeMetaDataController = new CubeMetadataProvider(_logService)
            {
                OlapDataLoader = settings.FuncNewOlapDataLoader(this),
                CubeName = CubeName,
                Connection = Connection
            };

            _pivotEditorFormGridController.HeaderDefinitions = settings.HeaderDefinitions;

            // Bindings in the control template resolve against the control's own properties and
            // commands, such as SaveCommand or FindNextCommand.
            DataContext = this;
            _updateSkeletonManager = new UpdateSkeletonManager(
                MdxGenerator,
                PivotGridMetaData.UpdateData,
                CommandProvider,
                settings.SetToHierarachyCollection,
                settings.SetToHierarchyForSubCube,
                _hierarchyDefaultMembers,
                _cubeName,
                _uiService);
            _unmodifiedHierarchies = settings.UnmodifiedHierarchies ?? new List<string>();

            // Any change to the pending updates re-evaluates CanExecute for save, recalculate and
            // cancel. UpdateCommand moves that work to the UI thread when needed.
            UpdateSource.Update += (sender, args) => UpdateCommand();
        }

        #region properties

        public bool ShowToolBar
        {
            get { return (bool)GetValue(ShowToolBarProperty); }
            set { SetValue(ShowToolBarProperty, value); }
        }

        /// <summary>
        /// Stored in the options object registered as IPivotEditorOptions, so grid parts that
        /// resolve that service see the same value. The same holds for IsColumnLevelMarginEnabled.
        /// </summary>
        public bool IsRowLevelMarginEnabled
        {
            get { return _pivotEditorOptions.IsRowLevelMarginEnabled; }
            set { _pivotEditorOptions.IsRowLevelMarginEnabled = value; }
        }

        public bool IsColumnLevelMarginEnabled
        {
            get { return _pivotEditorOptions.IsColumnLevelMarginEnabled; }
            set { _pivotEditorOptions.IsColumnLevelMarginEnabled = value; }
        }

        public bool ShowFixAreaButton
        {
            get { return (bool)GetValue(ShowFixAreaButtonProperty); }
            set { SetValue(ShowFixAreaButtonProperty, value); }
        }

        public bool ShowSearchButton
        {
            get { return (bool)GetValue(ShowSearchButtonProperty); }
            set { SetValue(ShowSearchButtonProperty, value); }
        }

        public bool ShowGroupMembersButton
        {
            get { return (bool)GetValue(ShowGroupMembersButtonProperty); }
            set { SetValue(ShowGroupMembersButtonProperty, value); }
        }

        public bool ShowExportToExcelButton
        {
            get { return (bool)GetValue(ShowExportToExcelButtonProperty); }
            set { SetValue(ShowExportToExcelButtonProperty, value); }
        }

        public bool ShowCancelButton
        {
            get { return (bool)GetValue(ShowCancelButtonProperty); }
            set { SetValue(ShowCancelButtonProperty, value); }
        }

        public bool ShowSaveButton
        {
            get { return (bool)GetValue(ShowSaveButtonProperty); }
            set { SetValue(ShowSaveButtonProperty, value); }
        }

        public bool ShowAddRowsButton
        {
            get { return (bool)GetValue(ShowAddRowsButtonProperty); }
            set { SetValue(ShowAddRowsButtonProperty, value); }
        }

        public bool ShowRecalculateButton
        {
            get { return (bool)GetValue(ShowRecalculateButtonProperty); }
            set { SetValue(ShowRecalculateButtonProperty, value); }
        }

        public PivotEditorFormGridController Controller
        {
            get { return _pivotEditorFormGridController; }
        }

        /// <summary>
        /// Before the template is applied, the getter falls back to the cached field. The setter
        /// writes both the field and the grid, so a value set early reaches the grid in
        /// OnApplyTemplate.
        /// </summary>
        public string FixedColumnMemberUniqueName
        {
            get
            {
                return _pivotTable.Return(p => p.FixedColumnMemberUniqueName, _fixedColumnMemberUniqueName);
            }
            set
            {
                _fixedColumnMemberUniqueName = value;
                if (_pivotTable != null)
                {
                    _pivotTable.FixedColumnMemberUniqueName = value;
                }
            }
        }

        /// <summary>
        /// Same caching rule as FixedColumnMemberUniqueName, applied to the fixed row member.
        /// </summary>
        public string FixedRowMemberUniqueName
        {
            get
            {
                return _pivotTable.Return(p => p.FixedRowMemberUniqueName, _fixedRowMemberUniqueName);
            }
            set
            {
                _fixedRowMemberUniqueName = value;
                if (_pivotTable != null)
                {
                    _pivotTable.FixedRowMemberUniqueName = value;
                }
            }
        }

        /// <summary>
        /// Read by MergeCellSet together with UseUserIsUpdateable to decide each cell's
        /// CanUpdateOverride. The constructor sets this one to true, while UseUserIsUpdateable
        /// starts false.
        /// </summary>
        public bool UseCellIsUpdateable { get; set; }
        public bool UseUserIsUpdateable { get; set; }

        protected internal IUIService UIService
        {
            get { return _uiService; }
        }

        internal ILogService LogService
        {
            get { return _logService; }
        }

        internal string Set3Axis
        {
            get { return _set3Axis; }
        }

        internal string SetColumns
        {
            get { return _setColumns; }
        }

        internal string SetRows
        {
            get { return _setRows; }
        }

        internal ISubSelectProvider NewItemsSubCubeProvider
        {
            get { return _newItemsSubCubeProvider; }
        }

        public PivotEditorSizeDefinition SizeDefinition
        {
            get { return _sizeDefinition; }
        }

        internal List<SetToHierarchyForSubCubeDesign> SetToHierarchyForSubCube
        {
            get { return _setToHierarchyForSubCube; }
        }

        internal List<SetToHierarchyForQueryDesign> SetToHierarachyCollection
        {
            get { return _setToHierarachyCollection; }
        }

        internal Func<Control, IDataLoader> DataLoaderProvider
        {
            get { return _dataLoaderProvider; }
        }

        internal ISubSelectProvider SubCubeProvider
        {
            get { return _subCubeProvider; }
        }

        internal List<string> UnmodifiedHierarchies
        {
            get { return _unmodifiedHierarchies; }
        }

        public bool CanModifyColumns
        {
            get { return _canModifyColumns; }
        }

        public bool CanModifyRows
        {
            get { return _canModifyRows; }
        }

        internal CalculatedMemberDesign[] CalculatedMemberDesigns
        {
            get { return _calculatedMemberDesigns; }
        }

        internal UpdateSkeletonManager UpdateSkeletonManager
        {
            get { return _updateSkeletonManager; }
        }

        internal SessionCommandProvider CommandProvider { get; private set; }

        public IAdomdDeferredAsyncCommentManager CommentManager { get; set; }

        public string Connection { get; set; }

        internal CubeMetadataProvider CubeMetaDataController { get; private set; }

        /// <summary>
        /// Имя куба
        /// </summary>
        public string CubeName
        {
            get { return _cubeName; }
            set
            {
                _cubeName = value;
                MdxGenerator.CubeName = _cubeName;
                CubeMetaDataController.CubeName = _cubeName;
            }
        }

        /// <summary>
        /// Текущий MDX-запрос.
        /// </summary>
        public string CurrentQuery
        {
            get
            {
                var actualAxes = new CellSetData(PivotGridMetaData.ActualAxes, null, Enumerable.Empty<CellData>());
                return MdxGenerator.GetMdxForCells(actualAxes, _set3Axis,
                    hierarchy => CustomPropsController.GetNecessaryCustomProperties(hierarchy));
            }
        }

        internal CustomPropertiesController CustomPropsController { get; private set; }

        /// <summary>
        /// Setting the same value is a no-op. A new value is forwarded to the grid controller,
        /// which the constructor already set to true to match the field's initial value.
        /// </summary>
        public bool GroupMembers
        {
            get { return _groupMembers; }
            set
            {
                if (_groupMembers == value)
                {
                    return;
                }
                _groupMembers = value;
                _pivotEditorFormGridController.GroupMembers = GroupMembers;
            }
        }

        /// <summary>
        /// Признак того, что где-то была ошибка.
        /// </summary>
        public bool HasErrors
        {
            get { return _pivotTable.Return(t => t.HasErrors, false); }
        }

        /// <summary>
        /// Признак того, что существуют локальные или глобальные изменения.
        /// </summary>
        public bool HasGlobalChanges
        {
            get { return !UpdateSource.IsEmptyGlobalUpdateSource; }
        }

        /// <summary>
        /// Признак того, что существуют локальные изменения.
        /// </summary>
        public bool HasLocalChanges
        {
            get { return !UpdateSource.IsEmptyLocalUpdateSource; }
        }

        public bool IsReadonly
        {
            get { return (bool)GetValue(IsReadonlyProperty); }
            set { SetValue(IsReadonlyProperty, value); }
        }

        public bool IsSearchPanelVisible
        {
            get { return (bool)GetValue(IsSearchPanelVisibleProperty); }
            set { SetValue(IsSearchPanelVisibleProperty, value); }
        }

        internal MdxGenerator MdxGenerator { get; private set; }

        /// <summary>
        /// Created on first access. It needs CommandProvider to be assigned, so it must not be used
        /// before the public constructor has run.
        /// </summary>
        private OriginalStructureGenerator OriginalStructureGenerator
        {
            get
            {
                return _originalStructureGenerator ?? (_originalStructureGenerator = new OriginalStructureGenerator(
                                                                                         CommandProvider, _logService));
            }
        }

        internal PivotGridMetaData PivotGridMetaData { get; private set; }
        internal UpdateSource UpdateSource { get; private set; }

        public bool CanEditComments { get; set; }
        public bool AllowHideRowsColumns { get; set; }

        public garsaNex.XamlCore.CommandCore.RelayCommand RecalculateCommand
        {
            get
            {
                return _recalculateCommand;
            }
        }

        public garsaNex.XamlCore.CommandCore.RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
        }

        /// <summary>
        /// Cancel is enabled only by updates sent since the last commit or rollback. Edits that
        /// exist only locally do not enable it.
        /// </summary>
        private bool CanExecuteCancel()
        {
            return UpdateSource.HasUpdatesBetweenCommitOrRollback;
        }

        /// <summary>
        /// Save is enabled by either sent-but-uncommitted updates or pending local edits.
        /// Recalculate below needs local edits.
        /// </summary>
        private bool CanExecuteSave()
        {
            return UpdateSource.HasUpdatesBetweenCommitOrRollback || !UpdateSource.IsEmptyLocalUpdateSource;
        }

        private bool CanExecuteRecalculate()
        {
            return !UpdateSource.IsEmptyLocalUpdateSource;
        }

        public garsaNex.XamlCore.CommandCore.RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
        }


        /// <summary>
        /// Each read returns a new command instance. FindPrevCommand below works the same way.
        /// </summary>
        public garsaNex.XamlCore.CommandCore.RelayCommand FindNextCommand
        {
            get { return new garsaNex.XamlCore.CommandCore.RelayCommand(FindNext); }
        }

        public garsaNex.XamlCore.CommandCore.RelayCommand FindPrevCommand
        {
            get { return new garsaNex.XamlCore.CommandCore.RelayCommand(FindPrev); }
        }

        public List<HieararchyDefaultMember> HierarchyDefaultMembers
        {
            get { return _hierarchyDefaultMembers; }
        }


        #endregion

        /// <summary>
        /// A null command passes through as null. When local edits are unsaved, the user is asked
        /// first, and the export runs only on an explicit true answer, so a false or null result
        /// cancels it.
        /// </summary>
        private ICommand WrapExportToExcelCommand(ICommand command)
        {
            if (command == null)
            {
                return null;
            }
            var result = new RelayCommand(p =>
            {
                if (!UpdateSource.IsEmptyLocalUpdateSource)
                {
                    _uiService.ShowQuestion("", ControlLocalization.ExportToExcel_UncommittedDataQuestion, r =>
                    {
                        if (r == true)
                        {
                            command.Execute(p);
                        }
                    });
                    return;
                }
                command.Execute(p);
            });
            return result;
        }


        /// <summary>
        /// A plain exception gives its own message. An AggregateException gives the messages of its
        /// direct inner exceptions, one per line, so two inners with messages "A" and "B" give "A"
        /// and "B" on separate lines. Nested aggregates are not flattened further.
        /// </summary>
        internal static string GetUIErrorMessagee(Exception exception)
        {
            
            var aggregate = exception as AggregateException;
            if (aggregate == null)
            {
                return exception.Message;
            }
            else
            {
                return string.Join(
                    Environment.NewLine,
                    aggregate.InnerExceptions.Select(e => e.Message));
            }
        }

        #region Methods

        #region Public

        /// <summary>
        /// Discards edits that were sent to the server but not committed. The work is asynchronous,
        /// through RollbackTran.
        /// </summary>
        public void Cancel()
        {
            RollbackTran();

        }

        public void CopySelectionToClipboard()
        {
            _pivotTable.CopySelectionToClipboard();
        }

        public void CutSelectionToClipboard()
        {
            _pivotTable.CutSelectionToClipboard();
        }

        /// <summary>
        /// Does nothing when no cell is focused or the focused cell has no comment.
        /// </summary>
        public void DeleteComment()
        {
            var cell = _pivotTable.FocusedCell;
            if ((cell == null) || (cell.HasComment == false))
            {
                return;
            }
            cell.DeleteComment();
        }


        public void EditComment()
        {
            var cell = _pivotTable.FocusedCell;
            if (cell == null)
            {
                return;
            }
            cell.EditComment();
        }

        protected internal virtual bool CanEditCellComment()
        {
            return CanEditComments && IsReadonly == false;
        }

        /// <summary>
        /// Requires comments to be editable, the control to be writable, and a focused cell that
        /// has a comment. A null focused cell gives false.
        /// </summary>
        protected internal virtual bool CanDeleteCellComment()
        {
            if (CanEditComments == false || IsReadonly)
            {
                return false;
            }
            return _pivotTable.FocusedCell.Return(c => c.HasComment, false);
        }

        internal bool CanCopySelection()
        {
            return _pivotTable.CanCopySelection();
        }

        internal bool CanCutSelection()
        {
            return _pivotTable.CanCutSelection();
        }

        internal bool CanPasteSelection()
        {
            return _pivotTable.CanPasteSelection();
        }

        /// <summary>
        /// Applies the template if needed. If the grid is still missing, because the control is not
        /// yet in a visual tree, it retries after the next layout update. With an empty row or
        /// column set it stops silently. Otherwise it loads cube metadata, then builds the
        /// structure on success or shows the error on failure.
        /// </summary>
        public void Initialization()
        {
            if (_pivotTable == null)
            {
                ApplyTemplate();
            }
            if (_pivotTable == null)
            {
                UIHelper.InvokeOnLayoutUpdate(this, Initialization);
                return;
            }
            if (String.IsNullOrEmpty(_setColumns) || String.IsNullOrEmpty(_setRows))
            {
                return;
            }
            CubeMetaDataController.UpdateCubeMetaData(GenerateStructure, ShowError);
        }

        /// <summary>
        /// Nested aggregates are reduced to their first inner exception before logging and display,
        /// so the user sees the root error rather than the wrapper.
        /// </summary>
        internal void ShowError(Exception exception)
        {
            var unwrappedException = UnwrapException(exception);
            _logService.LogError(this, unwrappedException);
            _uiService.ShowError(unwrappedException);
        }

        /// <summary>
        /// Paste failures go to the UI service instead of propagating. Copy and cut are not wrapped
        /// this way.
        /// </summary>
        public void PasteSelectionFromClipboard()
        {
            try
            {
                _pivotTable.PasteSelectionFromClipboard();
            }
            catch (Exception exception)
            {
                _uiService.ShowError(exception);
            }
        }

        /// <summary>
        /// Re-queries data for the current structure through the metadata object. The structure
        /// itself is not rebuilt.
        /// </summary>
        public void UpdateData()
        {
            PivotGridMetaData.UpdateData();
        }

        /// <summary>
        /// Replaces the three set texts and rebuilds the structure directly. Unlike Initialization,
        /// it neither checks for empty sets nor reloads cube metadata.
        /// </summary>
        public void UpdateStructure(string setColumns, string setRows,
            string set3Axis)
        {
            _setColumns = setColumns;
            _setRows = setRows;
            _set3Axis = set3Axis;
            GenerateStructure();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Ctrl+C, Ctrl+V and Ctrl+X act only when the grid has a selection, and mark the key as
        /// handled. Ctrl+F calls BeginSearch without marking it. The base handler always runs, and
        /// _pivotTable must exist.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            var controlModifier = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            var focused = _pivotTable.Selection;
            switch (e.Key)
            {
                case Key.C:
                    if (controlModifier && (focused != null))
                    {
                        CopySelectionToClipboard();
                        e.Handled = true;
                    }
                    break;
                case Key.V:
                    if (controlModifier && (focused != null))
                    {
                        PasteSelectionFromClipboard();
                        e.Handled = true;
                    }
                    break;
                case Key.X:
                    if (controlModifier && (focused != null))
                    {
                        CutSelectionToClipboard();
                        e.Handled = true;
                    }
                    break;
                case Key.F:
                    if (controlModifier)
                    {
                        BeginSearch();
                    }
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Syncs the find panel with IsSearchPanelVisible. It is called from the property's change
        /// callback.
        /// </summary>
        internal void UpdateProperty()
        {
            _findPanel.Visibility = IsSearchPanelVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        private void BeginSearch()
        {

        }

        /// <summary>
        /// Chooses how to build the grid from the two flags. Both true queries both sets to build
        /// both axes. Only rows or only columns builds that axis and keeps the other side as its
        /// raw set. Neither runs one query straight from the sets.
        /// </summary>
        private void GenerateStructure()
        {
            if (_canModifyColumns && _canModifyRows)
            {
                GenerateStructureBasedOnSets();
            }
            else if (!_canModifyColumns && _canModifyRows)
            {
                GenerateStructureBasedOnOneSet(AxisType.Rows);
            }
            else if (!_canModifyRows && _canModifyColumns)
            {
                GenerateStructureBasedOnOneSet(AxisType.Columns);
            }
            else if (!_canModifyColumns && !_canModifyRows)
            {
                GenerateStructureWhenCanNotModifyRowsAndColumns();
            }
        }

        /// <summary>
        /// The continuation runs for every outcome, so the status check turns a fault or a
        /// cancellation into a user message. On success the returned axes initialize the metadata,
        /// and custom properties are shown for every member on them.
        /// </summary>
        private void GenerateStructureBasedOnSets()
        {
            string columnSetMdx = MdxGenerator.GetMdxDesignColumns(_setColumns);
            string rowSetMdx = MdxGenerator.GetMdxDesignRows(_setRows);
            var resultTask = OriginalStructureGenerator.GenerateTaskBuildOriginalStructure(columnSetMdx, rowSetMdx);
            resultTask.ContinueWith(resultAxesTask =>
            {
                if (resultAxesTask.Status != TaskStatus.RanToCompletion)
                {
                    _uiService.ShowError(ControlLocalization.UserMessageErrorNotLoadStructureBaseOnSet);
                    return;
                }
                var axes = resultAxesTask.Result.ToList();
                PivotGridMetaData.Initialize(axes);
                ShowCustomPropsWithDesignMode(_customProps,
                    axes.SelectMany(p => p.Members).Select(p => p.Value).ToList());
            });
        }

        /// <summary>
        /// Builds one axis from its set, passing 1 for rows and 0 for columns, then queries cells
        /// with that axis combined with the other side's set text. The continuation runs only on
        /// success.
        /// </summary>
        private void GenerateStructureBasedOnOneSet(AxisType axisType)
        {
            var axisMdx = (axisType == AxisType.Rows) ? MdxGenerator.GetMdxDesignRows(_setRows) : MdxGenerator.GetMdxDesignColumns(_setColumns);
            var resultTask = OriginalStructureGenerator.GenerateTaskBuildOriginalStructure(axisMdx, axisType == AxisType.Rows ? 1 : 0);
            resultTask.ContinueWith(resultTaskAxisData =>
            {
                // Если по заданному в шаблоне множества не получилось составить исходную структуру прямоугольника -
                // значит пивот с таким множеством формируется без ошибок
                // и надо оставить множество
                string mdxCells;
                if (resultTaskAxisData.Result.Positions.Count == 0)
                {
                    // No positions came back, so the query falls back to all three raw set texts.
                    mdxCells = MdxGenerator.GetMdxForCells(_setRows, _setColumns, _set3Axis);
                }
                else
                {
                    // The number is 0 when the set text passed is the columns set and 1 when it is
                    // the rows set, pairing the text with the axis it stands for.
                    mdxCells = MdxGenerator.GetMdxForCells(resultTaskAxisData.Result,
                        axisType == AxisType.Rows ? _setColumns : _setRows, _set3Axis,
                        axisType == AxisType.Rows ? 0 : 1, null);
                }

                // попытаемся получить данные
                UpdateData(mdxCells, cellSetData =>
                {
                    // Можно убрать данную строчку, но в этом случае надо перечитать структуру таблицы
                    PivotGridMetaData.Initialize(cellSetData);
                    var axes = cellSetData.Axes;
                    ShowCustomPropsWithDesignMode(_customProps,
                        axes.SelectMany(p => p.Members).Select(p => p.Value).ToList());
                },
                    adomdResponseExp =>
                    {

                    });
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Runs on a new task because both axes come straight from the sets. Its error callback is
        /// empty, so a server error shows the generic message and does not trigger the retry that a
        /// null callback would.
        /// </summary>
        private void GenerateStructureWhenCanNotModifyRowsAndColumns()
        {
            Task.Factory.StartNew(() =>
            {
                var mdxCells = MdxGenerator.GetMdxForCells(_setRows, _setColumns, _set3Axis);
                UpdateData(mdxCells, cellSetData =>
                {
                    // Можно убрать данную строчку, но в этом случае надо перечитать структуру таблицы
                    PivotGridMetaData.Initialize(cellSetData);
                    var axes = cellSetData.Axes;
                    ShowCustomPropsWithDesignMode(_customProps,
                        axes.SelectMany(p => p.Members).Select(p => p.Value).ToList());
                },
                    adomdResponseExp =>
                    {

                    });
            });
        }

        private void OnIsReadonlyChanged()
        {
            _pivotTable.IsReadonly = IsReadonly;
        }

        private static void OnIsShowSearchPanelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var pivotEditorCntrl = (PivotEditorCntrl)sender;
            pivotEditorCntrl.UpdateProperty();
        }

        /// <summary>
        /// Drops all hits and clears the current highlight, because an index of -1 yields no
        /// current result.
        /// </summary>
        private void ResetSearchResult()
        {
            _searchResult.Clear();
            _searchIndex = -1;
            UpdateCurrentSearchResult();
        }

        /// <summary>
        /// Re-applies pending local edits to freshly loaded cells. It matches by tuple string
        /// against a copy of the update entries, so UpdateSource itself is untouched. Matched
        /// entries are removed, and the loop stops once none remain. With pending T1 and T2 and
        /// cells [T2, T3, T1], T2 and T1 get their new values and the loop then ends.
        /// </summary>
        private void SetValueCells(List<CellData> cells)
        {
            if (UpdateSource.IsEmptyLocalUpdateSource) return;
            Dictionary<string, UpdateClause> dictEntry = new Dictionary<string, UpdateClause>(UpdateSource.TupleUpdateEntry);
            for (int j = 0; dictEntry.Any() && j < cells.Count; j++)
            {
                CellData cellData = cells[j];
                string tuple = cellData.GetTupleString();
                if (dictEntry.ContainsKey(tuple))
                {

                    string currValue = dictEntry[tuple].NewValue;
                    _pivotTable.SetDataCellValue(cellData.Axis0_Coord, cellData.Axis1_Coord, currValue);
                    dictEntry.Remove(tuple);
                }

            }
        }

        /// <summary>
        /// Groups the configured properties by hierarchy and resolves each one by caption among
        /// that hierarchy's level properties. A hierarchy that is not found is logged and skipped,
        /// and unknown property names are dropped. SingleOrDefault throws if two properties share a
        /// caption. The controller is called only when at least one hierarchy remains.
        /// </summary>
        private void ShowCustomPropsWithDesignMode(
            IEnumerable<CustomPropertyDesign> customProps, List<MemberData> members)
        {
            var hierarchyCustomProps = new List<CustomPropertiesHierarchy>();

            foreach (var design in customProps.GroupBy(p => p.Hierarchy))
            {
                var hierarchy = design.Key;
                List<LevelPropertyInfo> hierarchyProperties;
                try
                {
                    hierarchyProperties = CubeMetaDataController.GetCustomProperties(hierarchy);
                }
                catch (NotFoundHierarchyException exception)
                {
                    _logService.LogError(this, exception);
                    continue;
                }

                var needLevelProps = design.Select(
                    d => hierarchyProperties.SingleOrDefault(p => p.Caption == d.PropertyName))
                                           .Where(needLevelProp => needLevelProp != null)
                                           .ToList();
                hierarchyCustomProps.Add(
                    new CustomPropertiesHierarchy(needLevelProps, hierarchy,
                        members.Where(p => p.HierarchyUniqueName == hierarchy).ToList()));
            }

            if (hierarchyCustomProps.Any())
            {
                CustomPropsController.ShowCustomProperties(hierarchyCustomProps);
            }
        }

        /// <summary>
        /// Unhighlights the previous hit, then picks the hit at _searchIndex, which is null for -1
        /// or out of range. A found hit is highlighted and scrolled into view.
        /// </summary>
        private void UpdateCurrentSearchResult()
        {
            if (_currentSearchResult != null)
            {
                _currentSearchResult.SearchHighlight = false;
            }
            _currentSearchResult = _searchResult.ElementAtOrDefault(_searchIndex);
            if (_currentSearchResult != null)
            {
                _currentSearchResult.SearchHighlight = true;
                _pivotTable.MakeVisible(_currentSearchResult);
            }
        }

        /// <summary>
        /// Метод который вызывается когда необходимо обновить данные
        /// </summary>
        private void UpdateData(IEnumerable<AxisData> axes, Action<CellSetData> onSelectCompleted, Action<AdomdResponseException> onErrorAction)
        {
            var cubeSelection = new CellSetData(axes, null, Enumerable.Empty<CellData>());

            string mdx = MdxGenerator.GetMdxForCells(cubeSelection, _set3Axis,
                hierarchy => CustomPropsController.GetNecessaryCustomProperties(hierarchy));
            UpdateData(mdx, onSelectCompleted, onErrorAction);
        }

        /// <summary>
        /// Runs the query and handles the result. On a fault it logs the error; if the inner
        /// exception is not an AdomdResponseException it stops there. Otherwise it calls the error
        /// callback, or with no callback refreshes when the code equals AdomdStructError, and in
        /// both cases shows the generic load error. On success the callback runs on the
        /// continuation thread. Merging, grid update and re-applying pending edits then run on the
        /// UI thread.
        /// </summary>
        private void UpdateData(string queryData, Action<CellSetData> onSelectCompleted, Action<AdomdResponseException> onErrorAction)
        {
            CommandProvider.Select(queryData)
                           .ContinueWith(resultGetCellSetData =>
                           {
                               if (resultGetCellSetData.Status == TaskStatus.Faulted &&
                                   resultGetCellSetData.Exception != null)
                               {
                                   _logService.LogError(this, resultGetCellSetData.Exception);
                                   if (!(resultGetCellSetData.Exception.InnerException is AdomdResponseException))
                                   {
                                       return;
                                   }
                                   var olapEx = (AdomdResponseException)resultGetCellSetData.Exception.InnerException;
                                   if (onErrorAction != null)
                                   {
                                       onErrorAction(olapEx);
                                   }
                                   else
                                   {
                                       if (olapEx.ErrorCode == AdomdStructError)
                                       {
                                           UpdateData();
                                       }
                                   }

                                   _uiService.ShowError(ControlLocalization.UserMessageErrorNotLoadDataBaseOnStructure);
                                   return;
                               }

                               if (onSelectCompleted != null)
                               {

                                   onSelectCompleted(resultGetCellSetData.Result);
                               }
                               //Заполняем кастомные свойства
                               Dispatcher.BeginInvoke(() =>
                               {
                                   CustomPropsController.ExtractCustomProperties(resultGetCellSetData.Result.Axes, false);
                                   // A null result means the cell set has a shape MergeCellSet
                                   // does not accept, so the grid keeps its previous data and the
                                   // user sees an error.
                                   var mergedDataCells = MergeCellSet(resultGetCellSetData.Result);
                                   if (mergedDataCells == null)
                                   {
                                       _uiService.ShowError(ControlLocalization.InvalidCellSetStructure);
                                       return;
                                   }
                                   _pivotEditorFormGridController.CellSetData = mergedDataCells;

                                   //Устанавливаем значения ячеек, которые были изменены, но еще не сохранены
                                   SetValueCells(resultGetCellSetData.Result.Cells);
                               });
                           });
        }

        /// <summary>
        /// Accepts three shapes. With three axes and two positions on the third, slice 0 holds
        /// values and slice 1 holds a per-cell flag. Two axes, or three axes with one third-axis
        /// position, pass through. Any other shape returns null. Cells are rebuilt row by row with
        /// x varying fastest, and the result always takes the supplied axes rather than the cell
        /// set's own.
        /// </summary>
        internal CellSetData MergeCellSet(CellSetData cellSet, IEnumerable<AxisData> axes)
        {
            //Weak algorithm
            if (cellSet.Axes.Count == 3 && cellSet.Axes[2].Positions.Count == 2)
            {
                var cellDatas = new List<CellData>();
                int[] point = new int[3];
                for (var y = 0; y < cellSet.Axes[1].Positions.Count; y++)
                {
                    for (var x = 0; x < cellSet.Axes[0].Positions.Count; x++)
                    {
                        point[0] = x;
                        point[1] = y;
                        point[2] = 0;
                        var data = cellSet.GetCellDescription(point);
                        //ячейка с дополнительной емкостью
                        point[2] = 1;
                        var key = cellSet.GetCellDescription(point);
                        if (key.Value != null)
                        {
                            var valueKey = key.Value.Value;
                            // Only a boolean true in the flag cell counts as a manual mark. Any
                            // other value, such as false or a number, counts as unmarked.
                            bool isKeyCellModifiedManualy = valueKey is bool && (bool)valueKey == true;

                            var canUpdateOldValue = data.Value.CanUpdate;
                            // With both switches on, a cell stays updatable only if it is marked
                            // and its own CanUpdate is true. With exactly one switch on, that
                            // source alone decides. With neither, the cell is locked. With the
                            // defaults (user off, cell on), an unmarked cell with CanUpdate true
                            // stays updatable.
                            if (UseUserIsUpdateable && UseCellIsUpdateable)
                            {
                                data.Value.CanUpdateOverride = isKeyCellModifiedManualy == false ? false : canUpdateOldValue;
                            }
                            else if (UseUserIsUpdateable ^ UseCellIsUpdateable)
                            {
                                data.Value.CanUpdateOverride = (isKeyCellModifiedManualy && UseUserIsUpdateable) ||
                                                               (canUpdateOldValue && UseCellIsUpdateable);
                            }
                            else
                            {
                                data.Value.CanUpdateOverride = false;
                            }

                        }
                        cellDatas.Add(data);
                    }
                }
                return new CellSetData(axes, null, cellDatas);
            }

            // In these shapes there is no flag slice. Without UseCellIsUpdateable every non-null
            // cell is locked; otherwise the cells keep their own updatability.
            if (cellSet.Axes.Count == 2 || cellSet.Axes.Count == 3 && cellSet.Axes[2].Positions.Count == 1)
            {
                if (!UseCellIsUpdateable)
                {
                    foreach (var data in cellSet.Cells.Where(c => c.Value != null))
                    {
                        data.Value.CanUpdateOverride = false;
                    }
                }
                return new CellSetData(axes, null, cellSet.Cells);
            }

            return null;
        }

        internal CellSetData MergeCellSet(CellSetData cellSet)
        {
            return MergeCellSet(cellSet, PivotGridMetaData.ActualAxes);
        }

        /// <summary>
        /// Collects member header ranges across the whole extent of the column and row providers
        /// and matches captions case-insensitively. For example, caption "Total Sales" with text
        /// "sal" gives start 6 and length 3. Misses, and every range when the text is empty, have
        /// their highlight cleared. The first hit, if any, becomes current.
        /// </summary>
        private void UpdateSearchResult()
        {
            _searchResult.Clear();
            string searchText = _searchBox.Text;
            ICellRangeProvider rowCellRangeProvider = _pivotEditorFormGridController.RowsDefinition.CellRangeProvider;
            ICellRangeProvider columnCellRangeProvider = _pivotEditorFormGridController.ColumnsDefinition.CellRangeProvider;

            IEnumerable<CellRange> rowCellRanges = rowCellRangeProvider.EnumerateCellRanges(0, 0,
                rowCellRangeProvider.ColumnCount, rowCellRangeProvider.RowCount);
            IEnumerable<CellRange> columnCellRanges = columnCellRangeProvider.EnumerateCellRanges(0, 0,
                columnCellRangeProvider.ColumnCount, columnCellRangeProvider.RowCount);

            List<PivotEditorGridMemberCellRange> memberCellRanges = columnCellRanges.Concat(rowCellRanges)
                .OfType<PivotEditorGridMemberCellRange>()
                .ToList();

            if (searchText.Length > 0)
            {
                foreach (var cellRange in memberCellRanges)
                {
                    int searchIndex = cellRange.MemberData.Caption.IndexOf(searchText, StringComparison.OrdinalIgnoreCase);
                    if (searchIndex == -1)
                    {
                        cellRange.TextHighlightLength = 0;
                        cellRange.SearchHighlight = false;
                    }
                    else
                    {
                        cellRange.TextHighlightStart = searchIndex;
                        cellRange.TextHighlightLength = searchText.Length;
                        _searchResult.Add(cellRange);
                    }
                }
            }
            else
            {
                foreach (var cellRange in memberCellRanges)
                {
                    cellRange.TextHighlightLength = 0;
                    cellRange.SearchHighlight = false;
                }
            }
            _searchIndex = _searchResult.Any() ? 0 : -1;
            UpdateCurrentSearchResult();
        }

        /// <summary>
        /// The grid controller is read through a cast, so if the grid has no controller yet the
        /// properties are skipped.
        /// </summary>
        private void OnDisplayedCustomPropertiesUpdated(object sender, CustomPropertiesArgs e)
        {
            var gridController = (PivotEditorFormGridController)_pivotTable.PivotGridController;
            if (gridController == null)
            {
                return;
            }
            gridController.SetCustomProperties(e.HierarchyCustomProps);
        }

        /// <summary>
        /// Moves forward and wraps from the last hit to the first; with three hits, index 2 goes to
        /// 0. It does nothing when there are no hits.
        /// </summary>
        private void FindNext()
        {
            if (_searchResult.Count == 0)
            {
                return;
            }
            if (_searchIndex < _searchResult.Count - 1)
            {
                _searchIndex++;
            }
            else
            {
                _searchIndex = 0;
            }
            UpdateCurrentSearchResult();
        }

        /// <summary>
        /// Moves backward and wraps from the first hit to the last; with three hits, index 0 goes
        /// to 2.
        /// </summary>
        private void FindPrev()
        {
            if (_searchResult.Count == 0)
            {
                return;
            }
            if (_searchIndex > 0)
            {
                _searchIndex--;
            }
            else
            {
                _searchIndex = _searchResult.Count - 1;
            }
            UpdateCurrentSearchResult();
        }

        /// <summary>
        /// The template must supply the named parts with these exact types, because they are cast
        /// directly and then used. Cached settings are then copied into the grid, the toolbar
        /// buttons are wired, the grid controller is attached, and the header, data and editing
        /// controllers are created for this control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _pivotTable = (PivotEditorGrid)GetTemplateChild("PivotTable");
            _searchBox = (TextBox)GetTemplateChild("_searchBox");
            _searchButton = (ToggleButton)GetTemplateChild("searchButton");
            _toolBarPanel = (StackPanel)GetTemplateChild("ToolBarPanel");
            _findPanel = (StackPanel)GetTemplateChild("FindPanel");

            _pivotTable.CommentManager = CommentManager;
            _pivotTable.UIService = UIService;
            _pivotTable.FixedRowMemberUniqueName = _fixedRowMemberUniqueName;
            _pivotTable.FixedColumnMemberUniqueName = _fixedColumnMemberUniqueName;
            _pivotTable.FocusRangeChanged +=
                    PivotTableOnFocusRangeChanged;

            var copyToExcelButton = (Button)GetTemplateChild("BtnExportToExcel");
            if (_exportToExcelCommand != null)
            {
                // Export goes through the wrapper, so unsaved local edits prompt a question first.
                // Without a command the button is disabled.
                copyToExcelButton.Command = WrapExportToExcelCommand(_exportToExcelCommand);
            }
            else
            {
                copyToExcelButton.IsEnabled = false;
            }

            var groupMembersButton = (ToggleButton)GetTemplateChild("groupMembersButton");
            groupMembersButton.Click +=
                (sender, args) => GroupMembers = groupMembersButton.IsChecked.HasValue && groupMembersButton.IsChecked.Value;

            _fixAreaButton = (ToggleButton)GetTemplateChild("fixAreaButton");
            _fixAreaButton.Click += (sender, args) =>
            {
                if (_fixAreaButton.IsChecked == true)
                {
                    // The button stays checked only if the grid actually created the area, so a
                    // failed creation unchecks it.
                    _fixAreaButton.IsChecked = _pivotTable.CreateFixedArea();
                }
                else
                {
                    _pivotTable.RemoveFixedArea();
                }
                UpdateFixAreaButton();
            };

            var addNewRowsButton = (Button)GetTemplateChild("BtnAddNewRowsButton");
            addNewRowsButton.Command = new NewSelectPositionsCommand(this);

            // Each keystroke restarts the debounce timer. Unchecking the search button hides the
            // panel and clears the text, and that change in turn schedules a search that clears
            // all highlights.
            _searchBox.TextChanged += OnSearchBoxTextChanged;
            _searchButton.Unchecked += OnSearchButtonUnchecked;
            _searchButton.Checked += (s, e) => IsSearchPanelVisible = true;
            _pivotTable.PivotGridController = _pivotEditorFormGridController;

            var headerContextMenuController = new HeaderContextMenuController(this);
            var dataContextMenuController = new DataContextMenuController(this);
            var headerRowsPanelContextMenuController = new HeaderRowsPanelContextMenuController(this);
            var editingCellsController = new EditingCellsController(this);

            UpdateFixAreaButton();
        }

        /// <summary>
        /// Replaces the implicit styles for cell and member controls in this control's resources.
        /// Each is rebuilt on the theme-skinned style with expando setters for the brushes in the
        /// given style. The old entry must be removed first, because adding a key that already
        /// exists to a ResourceDictionary throws.
        /// </summary>
        protected void SetPivotEditorStyle(PivotEditorCntrlStyle pivotEditortorStyle)
        {
            //CellControl
            //убирает, если стиль задан в ресурсах
            var pivotEditorGridCellControlKey = typeof(PivotEditorGridCellControl);
            var pivotEditorGridCellControlStyle = (System.Windows.Style)Resources[pivotEditorGridCellControlKey];
            if (pivotEditorGridCellControlStyle != null)
            {
                Resources.Remove(pivotEditorGridCellControlKey);
            }

            var pivotEditorGridCellControlThemeSkinnedStyle = ThemeManager.GetThemeSkinnedStyle<PivotEditorGridCellControl>();
            var pivotEditorGridCellControStylel = new garsaNex.XamlCore.Theming.Style()
            {
                BasedOn = pivotEditorGridCellControlThemeSkinnedStyle,
                Setters =
                {
                    new ExpandoSetter()
                {
                    Property = "EditableBrush",
                    Value = pivotEditortorStyle.CellEditableBrush
                    },
                    new ExpandoSetter()
                    {
                        Property = "ReadonlyBrush",
                        Value = pivotEditortorStyle.CellReadonlyBrush
                    },
                    new ExpandoSetter()
                    {
                        Property = "ChangedBrush",
                        Value = pivotEditortorStyle.CellChangedBrush
                    }
                }
            };

            Resources.Add(pivotEditorGridCellControlKey,
                new System.Windows.Style()
                {
                    TargetType = typeof(PivotEditorGridCellControl),
                    BasedOn = garsaNex.XamlCore.Theming.Style.GetNativeStyle(pivotEditorGridCellControStylel)
                });

            //MemberControl
            //убирает, если стиль задан в ресурсах
            var pivotEditorGridMemberControlkey = typeof(PivotEditorGridMemberControl);
            var pivotEditorGridMemberControlStyle = (System.Windows.Style)Resources[pivotEditorGridMemberControlkey];
            if (pivotEditorGridMemberControlStyle != null)
            {
                Resources.Remove(pivotEditorGridMemberControlkey);
            }

            var pivotEditorGridMemberControlThemeSkinnedStyle = ThemeManager.GetThemeSkinnedStyle<PivotEditorGridMemberControl>();
            var pivotEditorGridMemberControlStyle2 = new garsaNex.XamlCore.Theming.Style()
            {
                BasedOn = pivotEditorGridMemberControlThemeSkinnedStyle,
                Setters =
                {
                    new ExpandoSetter()
                    {
                        Property = "MemberBrush",
                        Value = pivotEditortorStyle.MemberBrush
                    }
                }

            };
            Resources.Add(pivotEditorGridMemberControlkey,
                new System.Windows.Style()
                {
                    TargetType = typeof(PivotEditorGridMemberControl),
                    BasedOn = garsaNex.XamlCore.Theming.Style.GetNativeStyle(pivotEditorGridMemberControlStyle2)
                });
        }

        private void PivotTableOnFocusRangeChanged(object sender, EventArgs eventArgs)
        {
            UpdateFixAreaButton();
        }

        /// <summary>
        /// The button is enabled when a fixed area can be created from the current focus, or when
        /// one is already on, so an active area can always be removed.
        /// </summary>
        private void UpdateFixAreaButton()
        {
            _fixAreaButton.IsEnabled = _pivotTable.CanCreateFixedArea() || _fixAreaButton.IsChecked == true;
        }

        /// <summary>
        /// Ignores empty or null axes. With both axes modifiable it queries from the full axes.
        /// Otherwise it pairs the modifiable axis, index 1 for rows or 0 for columns, with the
        /// other side's set text, or uses all three set texts when neither can change. The
        /// rows-only path needs at least two axes.
        /// </summary>
        private void OnObsoleteDataOccurred(object sender, AxesEventArgs e)
        {
            if (e.Axes == null || !e.Axes.Any())
            {
                return;
            }
            // Если для обоих осей может быть выполнен запрос
            if (_canModifyColumns && _canModifyRows)
            {
                UpdateData(e.Axes, e.OnSelectCompleted, e.OnError);
            }
            else
            {
                string queryData = null;
                if (!_canModifyColumns && _canModifyRows)
                {
                    queryData = MdxGenerator.GetMdxForCells(e.Axes.ToArray()[1], _setColumns, _set3Axis, 0,
                        hierarchy => CustomPropsController.GetNecessaryCustomProperties(hierarchy));
                }
                else if (_canModifyColumns && !_canModifyRows)
                {
                    queryData = MdxGenerator.GetMdxForCells(e.Axes.ToArray()[0], _setRows, _set3Axis, 1,
                        hierarchy => CustomPropsController.GetNecessaryCustomProperties(hierarchy));
                }
                else if (!_canModifyColumns && !_canModifyRows)
                {
                    queryData = MdxGenerator.GetMdxForCells(_setRows, _setColumns, _set3Axis);
                }

                UpdateData(queryData, e.OnSelectCompleted, e.OnError);
            }
        }

        private void OnPivotControllerInitialized(object sender, EventArgs eventArgs)
        {
            UpdateSearchResult();
        }

        private void OnSearchBoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs textChangedEventArgs)
        {
            // Stopping and starting restarts the interval. For example, three keystrokes 50 ms
            // apart produce a single search 100 ms after the last one.
            _updateSearchResultTimer.Stop();
            _updateSearchResultTimer.Start();
        }

        private void OnSearchButtonUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            IsSearchPanelVisible = false;
            _searchBox.Text = "";
        }

        private void UpdateSearchResultTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Stopped first so the search runs once per pause in typing, not on every interval.
            _updateSearchResultTimer.Stop();
            UpdateSearchResult();
        }

        /// <summary>
        /// Follows the first inner exception of each AggregateException until it reaches a
        /// non-aggregate. Aggregate(Aggregate(X, Y), Z) gives X, and a null argument gives null.
        /// </summary>
        public static Exception UnwrapException(Exception exception)
        {
            var aggregate = exception as AggregateException;
            if (aggregate == null)
            {
                return exception;
            }
            return UnwrapException(aggregate.InnerException);
        }

        #endregion

        #region SaveCancelRecalculate

        /// <summary>
        /// Detaches the two handlers that tie the metadata and custom-property objects back to this
        /// control.
        /// </summary>
        public void Dispose()
        {
            PivotGridMetaData.ObsoleteDataOccurred -= OnObsoleteDataOccurred;
            CustomPropsController.DisplayedCustomPropertiesUpdated -= OnDisplayedCustomPropertiesUpdated;
        }

        private void ClearAfterRecalculate()
        {
            UpdateSource.ClearAfterRecalculate();
            UpdateCommand();
        }

        /// <summary>
        /// Runs the action inline on the UI thread, or queues it there from any other thread.
        /// </summary>
        private void RunOnDispatcher(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
                return;
            }
            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// The control is enabled only when no operation holds a lock. Because the call may be
        /// queued, it uses the count at the moment it runs.
        /// </summary>
        private void UpdateIsEnabled()
        {
            lock (_isEnabledLock)
            {
                IsEnabled = _lockCount == 0;
            }
        }

        /// <summary>
        /// Nesting count of running operations. For example, Save with local edits goes 0, 1
        /// (update), 0, then 1 (commit) and 0 after the reload.
        /// </summary>
        private int _lockCount = 0;

        /// <summary>
        /// Never drops below zero, so an extra Unlock cannot push the count negative.
        /// </summary>
        private void Unlock()
        {
            lock (_isEnabledLock)
            {
                if (_lockCount > 0)
                {
                    _lockCount--;
                }
                RunOnDispatcher(UpdateIsEnabled);
            }
        }

        private void Lock()
        {
            lock (_isEnabledLock)
            {
                _lockCount++;
                RunOnDispatcher(UpdateIsEnabled);
            }
        }

        /// <summary>
        /// Refuses to run while the grid has errors and does nothing without local edits. Otherwise
        /// it disables the control and sends the pending updates. On success it clears the local
        /// edits and reloads, unlocking whether the reload succeeds or fails. On failure it unlocks
        /// and shows the error.
        /// </summary>
        public virtual void Recalculate()
        {
            if (!CheckErrorsShowMessage())
            {
                return;
            }
            // Убираем локальваные изменения с сервера, если они есть
            if (!HasLocalChanges)
            {
                return;
            }
            // Делаем грид недоступным
            Lock();
            var task = CommandProvider.Update();
            task.ContinueWith(t =>
            {
                // Очищаем изменения
                ClearAfterRecalculate();
                // Перечитываем данные
                PivotGridMetaData.UpdateData(
                    cellSetData =>
                    {
                        // Показываем грид
                        Unlock();
                    },
                    e =>
                    {
                        Unlock();
                    });
            },
                TaskContinuationOptions.OnlyOnRanToCompletion);
            task.ContinueWith(ShowTaskErrorAndUnlock, TaskContinuationOptions.NotOnRanToCompletion);
        }

        private void ShowTaskErrorAndUnlock(Task t)
        {
            Unlock();
            ShowTaskError(t);
        }

        /// <summary>
        /// Only faulted tasks are reported. A cancelled task, or one without an exception, is
        /// ignored.
        /// </summary>
        private void ShowTaskError(Task t)
        {
            if (t.Status != TaskStatus.Faulted ||
                t.Exception == null)
            {
                return;
            }

            Exception exception = UnwrapException(t.Exception);
            _logService.LogError(this, exception);
            _uiService.ShowError(GetUIErrorMessagee(exception));
        }

        /// <summary>
        /// Returns the exception itself if it is an AdomdResponseException, or the first inner
        /// exception of an aggregate if that is one. Anything else gives null, and only one level
        /// of aggregate is examined.
        /// </summary>
        private static AdomdResponseException UnwrapAdomdException(Exception exception)
        {

            var responseException = exception as AdomdResponseException;
            if (responseException != null)
            {
                return responseException;
            }

            var aggregate = exception as AggregateException;
            if (aggregate == null)
            {
                return null;
            }
            return aggregate.InnerException as AdomdResponseException;
        }

        /// <summary>
        /// After the server-side cancel succeeds, it discards comment changes, clears the update
        /// state and reloads data with empty callbacks. It takes no lock, so failures are only
        /// shown.
        /// </summary>
        internal void RollbackTran()
        {
            Task task = CommandProvider.Cancel();
            task.ContinueWith(t =>
            {
                if (CommentManager != null)
                {
                    CommentManager.CancelChanges(() => { },
                        e => { });
                }
                ClearAfterCommitOrRollback();
                PivotGridMetaData.UpdateData(cellSetData => { },
                    adomdExp => { });
            },
                TaskContinuationOptions.OnlyOnRanToCompletion);
            task.ContinueWith(ShowTaskError, TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// Shows the error-cells message and returns false while the grid has errors. Save and
        /// Recalculate stop on false.
        /// </summary>
        protected bool CheckErrorsShowMessage()
        {
            if (HasErrors)
            {
                UIService.ShowError(ControlLocalization.ErrorCells);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With no local edits it commits directly, covering updates already sent by Recalculate.
        /// Otherwise it sends the local edits, clears them and then commits. The first lock is
        /// released just before Commit takes its own.
        /// </summary>
        public virtual void Save()
        {
            if (!CheckErrorsShowMessage())
            {
                return;
            }
            if (UpdateSource.IsEmptyLocalUpdateSource)
            {
                Commit();
                return;
            }
            Lock();
            var task = CommandProvider.Update();
            task.ContinueWith(t =>
            {
                Unlock();
                UpdateSource.ClearAfterRecalculate();
                Commit();
            },
                TaskContinuationOptions.OnlyOnRanToCompletion);
            task.ContinueWith(ShowTaskErrorAndUnlock, TaskContinuationOptions.NotOnRanToCompletion);
        }

        /// <summary>
        /// Saves on the server while the control is locked, then submits comment changes, clears
        /// the update state and reloads data. The lock is released when the reload reports success
        /// or failure, or at once if the save itself fails.
        /// </summary>
        private void Commit()
        {
            Lock();
            Task task = CommandProvider.Save();
            task.ContinueWith(t =>
            {
                if (CommentManager != null)
                {
                    CommentManager.SubmitChanges(() => { },
                        e => { });
                }
                ClearAfterCommitOrRollback();
                PivotGridMetaData.UpdateData(cellSetdata => { Unlock(); },
                    exception => { Unlock(); });
            },
                TaskContinuationOptions.OnlyOnRanToCompletion);
            task.ContinueWith(ShowTaskErrorAndUnlock, TaskContinuationOptions.NotOnRanToCompletion);
        }

        private void ClearAfterCommitOrRollback()
        {
            UpdateSource.ClearAfterCommitOrRollback();
            UpdateCommand();
        }

        /// <summary>
        /// Re-posts itself to the UI thread when called from elsewhere, because the relay commands
        /// must raise CanExecuteChanged there.
        /// </summary>
        private void UpdateCommand()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(UpdateCommand);
                return;
            }
            _saveCommand.OnCanExecuteChanged();
            _recalculateCommand.OnCanExecuteChanged();
            _cancelCommand.OnCanExecuteChanged();
        }
        #endregion

        /// <summary>
        /// Logger decorator. An AggregateException is split so that each direct inner exception
        /// becomes its own entry; every other call passes straight through to the wrapped logger.
        /// </summary>
        private class PivotEditorLogService : ILogService
        {
            private readonly ILogService _innerLogService;

            public PivotEditorLogService(ILogService innerLogService)
            {
                _innerLogService = innerLogService;
            }

            public void LogError(object sender, string message)
            {
                _innerLogService.LogError(sender, message);
            }

            public void LogError(object sender, Exception exception)
            {
                var aggregate = exception as AggregateException;
                if (aggregate != null)
                {
                    foreach (var innerException in aggregate.InnerExceptions)
                    {
                        _innerLogService.LogError(sender, innerException);
                    }
                }
                else
                {
                    _innerLogService.LogError(sender, exception);
                }
            }

            public void LogWarning(object sender, string message)
            {
                _innerLogService.LogWarning(sender, message);
            }

            public void LogInformation(object sender, string message)
            {
                _innerLogService.LogInformation(sender, message);
            }

            public void LogInformationDialog(object sender, string message)
            {
                _innerLogService.LogInformationDialog(sender, message);
            }
        }
    }
}
