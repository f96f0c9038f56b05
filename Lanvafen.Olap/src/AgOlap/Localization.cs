/*
 * Each static string property fetches the entry whose key matches its own name from the embedded
 * resource Lanvafen.AgOlap.Localization of this assembly, through one ResourceManager that is
 * created on first use and shared afterwards. The lookup uses the culture held in Culture, which
 * all threads share. No property caches its value, so each read is a fresh lookup and a change of
 * Culture shows up in every later read. Adding a string means adding a resx entry and a getter
 * whose key matches that entry exactly.
 */
namespace Lanvafen.AgOlap
{
    /// <summary>
    /// The strings of the controls and of the filter descriptions, from the resource
    /// Localization.resx beside this class (the filter descriptions read theirs through
    /// ResourceManager).
    /// </summary>
    public class Localization
    {
        /// <summary>
        /// Stays null until ResourceManager is first read, then holds the single manager that every
        /// getter uses.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Null by default; a null culture makes ResourceManager resolve each lookup with the
        /// calling thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        /// Only code in this assembly can create an instance, and since every member is static, no
        /// instance is needed to read a string.
        /// </summary>
        internal Localization()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // object.ReferenceEquals tests identity only, so the manager is built once and the
                // same instance is returned on every later read.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The base name must equal the manifest resource name of the resx without its
                    // .resources suffix. If the namespace or file name changes and this string
                    // does not, no resource set is found and every getter throws
                    // MissingManifestResourceException instead of returning text.
                    resourceMan = new global::System.Resources.ResourceManager("Lanvafen.AgOlap.Localization", typeof(Localization).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The value is process-wide static state rather than per thread, so setting it on one
        /// thread changes the language that every other caller gets from then on.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// GetString returns null when the key is missing from the chosen culture and from every
        /// fallback culture, so a missing entry reaches callers as null rather than as an
        /// exception.
        /// </summary>
        public static string ActiveFiltersPanel_exclude
        {
            get { return ResourceManager.GetString("ActiveFiltersPanel_exclude", resourceCulture); }
        }

        /// <summary>
        /// The lookup walks from the specific culture to its parent and then to the neutral
        /// resources. For example, with Culture set to de-DE and the entry present only in the
        /// neutral file, de-DE and then de are tried, and the neutral value is returned.
        /// </summary>
        public static string All
        {
            get { return ResourceManager.GetString("All", resourceCulture); }
        }

        public static string AnalysisForms_BasisChoiceTitle
        {
            get { return ResourceManager.GetString("AnalysisForms_BasisChoiceTitle", resourceCulture); }
        }

        public static string AnalysisForms_SliceChoiceTitle
        {
            get { return ResourceManager.GetString("AnalysisForms_SliceChoiceTitle", resourceCulture); }
        }

        /// <summary>
        /// GetString throws InvalidOperationException if the entry under this key holds a
        /// non-string value, so the resx entry must be a plain string.
        /// </summary>
        public static string Cancel
        {
            get { return ResourceManager.GetString("Cancel", resourceCulture); }
        }

        public static string Clipboard_ClipboardUnavailable
        {
            get { return ResourceManager.GetString("Clipboard_ClipboardUnavailable", resourceCulture); }
        }

        public static string Clipboard_UnableCopy
        {
            get { return ResourceManager.GetString("Clipboard_UnableCopy", resourceCulture); }
        }

        public static string Connection_PropertyDesc
        {
            get { return ResourceManager.GetString("Connection_PropertyDesc", resourceCulture); }
        }

        public static string ContextMenu_ClearSelected
        {
            get { return ResourceManager.GetString("ContextMenu_ClearSelected", resourceCulture); }
        }

        public static string ContextMenu_GridLayout_Setting
        {
            get { return ResourceManager.GetString("ContextMenu_GridLayout_Setting", resourceCulture); }
        }

        public static string ContextMenu_GridOrientation
        {
            get { return ResourceManager.GetString("ContextMenu_GridOrientation", resourceCulture); }
        }

        public static string ContextMenu_ShowSelected
        {
            get { return ResourceManager.GetString("ContextMenu_ShowSelected", resourceCulture); }
        }

        public static string ContextMenu_SortAscending
        {
            get { return ResourceManager.GetString("ContextMenu_SortAscending", resourceCulture); }
        }

        public static string ContextMenu_SortAsDataSource
        {
            get { return ResourceManager.GetString("ContextMenu_SortAsDataSource", resourceCulture); }
        }

        public static string ContextMenu_SortDescending
        {
            get { return ResourceManager.GetString("ContextMenu_SortDescending", resourceCulture); }
        }

        public static string ContextMenuItem_ClearZoom
        {
            get { return ResourceManager.GetString("ContextMenuItem_ClearZoom", resourceCulture); }
        }

        public static string ContextMenuItem_ShowTickBar
        {
            get { return ResourceManager.GetString("ContextMenuItem_ShowTickBar", resourceCulture); }
        }

        public static string ContextMenuItem_ZoomIn
        {
            get { return ResourceManager.GetString("ContextMenuItem_ZoomIn", resourceCulture); }
        }

        /// <summary>
        /// The text is returned as stored; any placeholders inside it are filled in only by callers
        /// that pass it to string.Format.
        /// </summary>
        public static string ControlPropertyNotInitialized_Message
        {
            get { return ResourceManager.GetString("ControlPropertyNotInitialized_Message", resourceCulture); }
        }

        public static string Createfolder
        {
            get { return ResourceManager.GetString("Createfolder", resourceCulture); }
        }

        public static string CubeName_PropertyDesc
        {
            get { return ResourceManager.GetString("CubeName_PropertyDesc", resourceCulture); }
        }

        public static string DeleteCurrent_Question
        {
            get { return ResourceManager.GetString("DeleteCurrent_Question", resourceCulture); }
        }

        public static string DimensionUniqueName_PropertyDesc
        {
            get { return ResourceManager.GetString("DimensionUniqueName_PropertyDesc", resourceCulture); }
        }

        public static string DrillByControl_DrillDownButton
        {
            get { return ResourceManager.GetString("DrillByControl_DrillDownButton", resourceCulture); }
        }

        public static string DrillByControl_DrillDownByButton
        {
            get { return ResourceManager.GetString("DrillByControl_DrillDownByButton", resourceCulture); }
        }

        /// <summary>
        /// A resource set loaded for a culture is kept by the manager, so only the first lookup in
        /// a given culture loads it and later reads reuse it.
        /// </summary>
        public static string Entity_FileDialogFilter
        {
            get { return ResourceManager.GetString("Entity_FileDialogFilter", resourceCulture); }
        }

        public static string Error
        {
            get { return ResourceManager.GetString("Error", resourceCulture); }
        }

        public static string Filter_Label_HierarchyHasFilter
        {
            get { return ResourceManager.GetString("Filter_Label_HierarchyHasFilter", resourceCulture); }
        }

        public static string FilterBuilder_Caption
        {
            get { return ResourceManager.GetString("FilterBuilder_Caption", resourceCulture); }
        }

        public static string FolderChoice
        {
            get { return ResourceManager.GetString("FolderChoice", resourceCulture); }
        }

        public static string FolderCreate
        {
            get { return ResourceManager.GetString("FolderCreate", resourceCulture); }
        }

        public static string FolderDelete
        {
            get { return ResourceManager.GetString("FolderDelete", resourceCulture); }
        }

        public static string FolderRename
        {
            get { return ResourceManager.GetString("FolderRename", resourceCulture); }
        }

        public static string GridLayout_SizeSetting
        {
            get { return ResourceManager.GetString("GridLayout_SizeSetting", resourceCulture); }
        }

        public static string HierarchyChoice_Caption
        {
            get { return ResourceManager.GetString("HierarchyChoice_Caption", resourceCulture); }
        }

        public static string ImportXmlLayout_DeserializeType_Error
        {
            get { return ResourceManager.GetString("ImportXmlLayout_DeserializeType_Error", resourceCulture); }
        }

        public static string InvalidFileName_Message
        {
            get { return ResourceManager.GetString("InvalidFileName_Message", resourceCulture); }
        }

        public static string Loading
        {
            get { return ResourceManager.GetString("Loading", resourceCulture); }
        }

        public static string LoadSettings_ToolTip
        {
            get { return ResourceManager.GetString("LoadSettings_ToolTip", resourceCulture); }
        }

        /// <summary>
        /// The getters from here on behave exactly like those above: each is a fresh lookup under
        /// Culture.
        /// </summary>
        public static string MdxDesigner_ColumnsArea_Caption
        {
            get { return ResourceManager.GetString("MdxDesigner_ColumnsArea_Caption", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_CancelFilter
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_CancelFilter", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_ChangeFilter
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_ChangeFilter", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_MoveDown
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_MoveDown", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_MoveToColumnsArea
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_MoveToColumnsArea", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_MoveToFiltersArea
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_MoveToFiltersArea", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_MoveToRowsArea
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_MoveToRowsArea", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_MoveUp
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_MoveUp", resourceCulture); }
        }

        public static string MdxDesigner_ContextMenu_RemoveField
        {
            get { return ResourceManager.GetString("MdxDesigner_ContextMenu_RemoveField", resourceCulture); }
        }

        public static string MdxDesigner_DataArea_Caption
        {
            get { return ResourceManager.GetString("MdxDesigner_DataArea_Caption", resourceCulture); }
        }

        public static string MdxDesigner_FilterArea_Caption
        {
            get { return ResourceManager.GetString("MdxDesigner_FilterArea_Caption", resourceCulture); }
        }

        public static string MdxDesigner_RowsArea_Caption
        {
            get { return ResourceManager.GetString("MdxDesigner_RowsArea_Caption", resourceCulture); }
        }

        public static string MdxDesigner_ValuesNode_Caption
        {
            get { return ResourceManager.GetString("MdxDesigner_ValuesNode_Caption", resourceCulture); }
        }

        public static string Message_NoSelectedItems
        {
            get { return ResourceManager.GetString("Message_NoSelectedItems", resourceCulture); }
        }

        public static string MessageBox_Information
        {
            get { return ResourceManager.GetString("MessageBox_Information", resourceCulture); }
        }

        public static string MessageBox_Warning
        {
            get { return ResourceManager.GetString("MessageBox_Warning", resourceCulture); }
        }

        public static string MoveFileToFolder
        {
            get { return ResourceManager.GetString("MoveFileToFolder", resourceCulture); }
        }

        public static string MsgContainingFiles
        {
            get { return ResourceManager.GetString("MsgContainingFiles", resourceCulture); }
        }

        public static string MsgFileAlreadyInFolder
        {
            get { return ResourceManager.GetString("MsgFileAlreadyInFolder", resourceCulture); }
        }

        public static string ObjectSaveDialog_AlreadyExist_Message
        {
            get { return ResourceManager.GetString("ObjectSaveDialog_AlreadyExist_Message", resourceCulture); }
        }

        /// <summary>
        /// When Culture is set to a culture that has no satellite resources, this returns the
        /// neutral value rather than failing, because fallback ends at the neutral resources in the
        /// main assembly.
        /// </summary>
        public static string OK
        {
            get { return ResourceManager.GetString("OK", resourceCulture); }
        }

        public static string Olap_Caption
        {
            get { return ResourceManager.GetString("Olap_Caption", resourceCulture); }
        }

        public static string Olap_Hierarchy
        {
            get { return ResourceManager.GetString("Olap_Hierarchy", resourceCulture); }
        }

        public static string Olap_Name
        {
            get { return ResourceManager.GetString("Olap_Name", resourceCulture); }
        }

        public static string Olap_UniqueName
        {
            get { return ResourceManager.GetString("Olap_UniqueName", resourceCulture); }
        }

        public static string PivotDesigner_DrillDownBy
        {
            get { return ResourceManager.GetString("PivotDesigner_DrillDownBy", resourceCulture); }
        }

        public static string PivotEditor_ShowHideColumnsAreaRows
        {
            get { return ResourceManager.GetString("PivotEditor_ShowHideColumnsAreaRows", resourceCulture); }
        }

        public static string PivotEditor_ShowHideRowsAreaColumns
        {
            get { return ResourceManager.GetString("PivotEditor_ShowHideRowsAreaColumns", resourceCulture); }
        }

        public static string PivotGrid_RefreshButton_ToolTip
        {
            get { return ResourceManager.GetString("PivotGrid_RefreshButton_ToolTip", resourceCulture); }
        }

        public static string Renamefolder
        {
            get { return ResourceManager.GetString("Renamefolder", resourceCulture); }
        }

        public static string SaveDialog_Filter_XlsFiles
        {
            get { return ResourceManager.GetString("SaveDialog_Filter_XlsFiles", resourceCulture); }
        }

        public static string SaveDialog_Filter_XmlFiles
        {
            get { return ResourceManager.GetString("SaveDialog_Filter_XmlFiles", resourceCulture); }
        }

        public static string SearchBox_Filter
        {
            get { return ResourceManager.GetString("SearchBox_Filter", resourceCulture); }
        }

        public static string SettingControl_Writeback
        {
            get { return ResourceManager.GetString("SettingControl_Writeback", resourceCulture); }
        }

        public static string SettingControl_Writeback_CalculateMode_MethodAllocation
        {
            get { return ResourceManager.GetString("SettingControl_Writeback_CalculateMode_MethodAllocation", resourceCulture); }
        }

        public static string SettingControl_Writeback_CalculateMode_ValueAllocate
        {
            get { return ResourceManager.GetString("SettingControl_Writeback_CalculateMode_ValueAllocate", resourceCulture); }
        }

        public static string SettingControl_Writeback_CalculateMode_WeighExpression
        {
            get { return ResourceManager.GetString("SettingControl_Writeback_CalculateMode_WeighExpression", resourceCulture); }
        }

        public static string Slicer_Setting
        {
            get { return ResourceManager.GetString("Slicer_Setting", resourceCulture); }
        }

        public static string StandardFormBuilder_DynamicsNegative
        {
            get { return ResourceManager.GetString("StandardFormBuilder_DynamicsNegative", resourceCulture); }
        }

        public static string StandardFormBuilder_DynamicsPositive
        {
            get { return ResourceManager.GetString("StandardFormBuilder_DynamicsPositive", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectByBasis
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectByBasis", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectByDeviation
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectByDeviation", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectByDeviationPercent
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectByDeviationPercent", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectBySlice
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectBySlice", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectedItemsAll
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectedItemsAll", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectedItemsConstant
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectedItemsConstant", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectedItemsLost
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectedItemsLost", resourceCulture); }
        }

        public static string StandardFormBuilder_SelectedItemsNew
        {
            get { return ResourceManager.GetString("StandardFormBuilder_SelectedItemsNew", resourceCulture); }
        }

        /// <summary>
        /// Reading a property never writes to resourceCulture, so the culture changes only through
        /// the Culture setter.
        /// </summary>
        public static string Storage_Global
        {
            get { return ResourceManager.GetString("Storage_Global", resourceCulture); }
        }

        public static string Storage_User
        {
            get { return ResourceManager.GetString("Storage_User", resourceCulture); }
        }

        public static string Toolbar_DeleteButton_ToolTip
        {
            get { return ResourceManager.GetString("Toolbar_DeleteButton_ToolTip", resourceCulture); }
        }

        public static string Toolbar_ExportButton_ToolTip
        {
            get { return ResourceManager.GetString("Toolbar_ExportButton_ToolTip", resourceCulture); }
        }

        public static string Toolbar_ImportButton_ToolTip
        {
            get { return ResourceManager.GetString("Toolbar_ImportButton_ToolTip", resourceCulture); }
        }

        public static string Toolbar_NewButton_ToolTip
        {
            get { return ResourceManager.GetString("Toolbar_NewButton_ToolTip", resourceCulture); }
        }

        public static string Toolbar_TreeListButton_ToolTip
        {
            get { return ResourceManager.GetString("Toolbar_TreeListButton_ToolTip", resourceCulture); }
        }

        public static string Tooltip_Hierarchy
        {
            get { return ResourceManager.GetString("Tooltip_Hierarchy", resourceCulture); }
        }

        public static string Tooltip_Level
        {
            get { return ResourceManager.GetString("Tooltip_Level", resourceCulture); }
        }

        public static string Tooltip_UniqueName
        {
            // Keys are matched case-sensitively because IgnoreCase keeps its default of false, so
            // the resx entry must match this key in case as well as spelling.
            get { return ResourceManager.GetString("Tooltip_UniqueName", resourceCulture); }
        }
    }
}
