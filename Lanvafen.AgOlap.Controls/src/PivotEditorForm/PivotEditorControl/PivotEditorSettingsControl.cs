/*
 * Holds the settings a pivot editor control is configured with: cube name, connection id, the
 * column, row and third-axis set strings, an update script, whether rows or columns may be
 * modified, the service providers, and the metadata lists for custom properties, calculated
 * members, set bindings and default members. The short constructor sets only the cube, connection
 * and the two axis sets. The long constructor chains to the short one and then fills the rest.
 * Everything stays readable and writable afterwards through public properties, so a caller can
 * also build it in steps.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.PivotEditor;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorSettingsControl
    {
        /// <summary>
        /// Backing field with an initial value of true, so an instance built with the four-argument
        /// constructor still reports the toolbar as shown.
        /// </summary>
        private bool _isShowToolBar = true;

        /// <summary>
        /// Minimal form. Every other property keeps its default (null for references, false for the
        /// modify flags), except IsShowToolBar, which stays true.
        /// </summary>
        public PivotEditorSettingsControl(string cubeName, string connectionId, string setColumns, string setRows)
        {
            CubeName = cubeName;
            Connection = connectionId;
            SetColumns = setColumns;
            SetRows = setRows;
        }

        /// <summary>
        /// Takes canModifyRows before canModifyColumns, so callers passing these positionally must
        /// keep that order. The lists and enumerables are stored by reference, not copied, so later
        /// changes the caller makes to them show through these properties.
        /// </summary>
        public PivotEditorSettingsControl(string cubeName,
                                          string connectioId,
                                          string setColumns,
                                          string setRows,
                                          string set3Axis,
                                          string templateUpdateScript,
                                          bool canModifyRows,
                                          bool canModifyColumns,
                                          IMdxCommandProvider mdxCommandProvider,
                                          ISubSelectProvider subCube,
                                          ISlicerProvider slicer,
                                          IParamsProvider paramsProvider,
                                          ILogService logService,
                                          IUIService uiService,
                                          Func<Control, IDataLoader> funcNewOlapDataLoader,
                                          IStorageManager storageManager,
                                          IEnumerable<CustomPropertyDesign> customProps,
                                          IEnumerable<CalculatedMemberDesign> calculatedMembers,
                                          List<SetToHierarchyForQueryDesign> setToHierarachyCollection,
                                          List<SetToHierarchyForSubCubeDesign> setToHierarchyForSubCube,
                                          List<HieararchyDefaultMember> hieararchyDefaultMembers,
                                          bool isShowToolBar = true)
            : this(cubeName, connectioId, setColumns, setRows)
        {
            Set3Axis = set3Axis;
            TemplateUpdateScript = templateUpdateScript;
            CanModifyColumns = canModifyColumns;
            CanModifyRows = canModifyRows;
            MdxCommandProvider = mdxCommandProvider;
            SubCube = subCube;
            Slicer = slicer;
            ParamsProvider = paramsProvider;
            LogService = logService;
            UiService = uiService;
            FuncNewOlapDataLoader = funcNewOlapDataLoader;
            StorageManager = storageManager;
            CustomProperties = customProps;
            CalculatedMembers = calculatedMembers;
            // The optional isShowToolBar argument defaults to true, which matches the backing
            // field's initial value.
            IsShowToolBar = isShowToolBar;
            SetToHierarachyCollection = setToHierarachyCollection;
            SetToHierarchyForSubCube = setToHierarchyForSubCube;
            HieararchyDefaultMembers = hieararchyDefaultMembers;
        }

        /// <summary>
        /// Wraps _isShowToolBar without extra logic; the explicit field exists only to give the
        /// property its true default.
        /// </summary>
        public bool IsShowToolBar
        {
            get { return _isShowToolBar; }
            set { _isShowToolBar = value; }
        }

        public string CubeName { get; set; }

        public string Connection { get; set; }

        public string SetColumns { get; set; }

        public string SetRows { get; set; }

        public string Set3Axis { get; set; }

        public string TemplateUpdateScript { get; set; }

        public bool CanModifyRows { get; set; }

        public bool CanModifyColumns { get; set; }

        // реализация досхождения MDX-запроса для KPI-отчетов из Construct.
        public IMdxCommandProvider MdxCommandProvider { get; set; }

        // для управления комментариями
        public IAdomdDeferredAsyncCommentManager CommentManager { get; set; }

        // подкуб из события "провалиться"
        public ISubSelectProvider SubCube { get; set; }

        // слайсер
        public ISlicerProvider Slicer { get; set; }

        // параметры иерархий
        public IParamsProvider ParamsProvider { get; set; }

        //если пользователь захочет ззадавать свои собственные обработчики логирования и сообщений
        //надо реализовать функции в своей сборке и вернуть добавить их сюда
        public ILogService LogService { get; set; }
        /// <summary>
        /// Assigned from the uiService constructor argument next to LogService, so both can be
        /// replaced with the caller's own implementations.
        /// </summary>
        public IUIService UiService { get; set; } 

        //для работы асинхронных комманд нужно передавать это полезное свойство
        public Func<Control, IDataLoader> FuncNewOlapDataLoader { get; set; }

        //для работы с хранилищем
        public IStorageManager StorageManager { get; set; }
        //метаданные для кастомных свойств
        public IEnumerable<CustomPropertyDesign> CustomProperties { get; set; }
        //метаданные для расчетных членов
        public IEnumerable<CalculatedMemberDesign> CalculatedMembers { get; set; }
        /// <summary>
        /// This property and the next two are assigned only by the long constructor, and stay null
        /// when the short one is used.
        /// </summary>
        public List<SetToHierarchyForQueryDesign> SetToHierarachyCollection { get; set; }
        public List<SetToHierarchyForSubCubeDesign> SetToHierarchyForSubCube { get; set; }
        public List<HieararchyDefaultMember> HieararchyDefaultMembers { get; set; }
        /// <summary>
        /// Neither constructor sets this or the three properties below, so they remain null until a
        /// caller assigns them.
        /// </summary>
        public PivotEditorControlHeaderDefinitions HeaderDefinitions { get; set; }
        public List<string> UnmodifiedHierarchies { get; set; }
        public ISubSelectProvider NewItemsSubCube { get; set; }
    }
}
