/*
 * Serves the pivot grid client's translated interface texts over Web API, merging two resource
 * managers for a requested language and filling gaps from a fallback language key by key.
 * GetDictionaryResponce is the entry point: it asks LocaleExists whether the language has its own
 * server resources and GetDictionary for the merged texts. GetDictionary loads each resource set
 * through GetMap and narrows the server texts with Filter to a fixed key list. The prefix "en" is
 * mapped to the invariant (neutral) resources throughout. Whether any text was missing travels as
 * a bool from Filter and the client merge loop into a response header.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Resources;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.Results;
using NLog;
using Lanvafen.Analytics.PivotGrid.Resource.AdditionallyClient;
using Lanvafen.Analytics.PivotGrid.Resource.Client;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
    [EnableCors(origins: "*", headers: "*", methods: "*")]
    [RoutePrefix("api/localization")]
    public class LocalizationController : ApiController
    {
        /// <summary>
        /// Same logger name as PagesStorageController, so both controllers write to one NLog
        /// logger.
        /// </summary>
        private static readonly Logger Log = LogManager.GetLogger("logLanvafenOlap");
        public LocalizationController()
        {
            // Runs on every construction, so the session check repeats for each request that
            // creates this controller.
            CheckAspNetSession();
        }

        /// <summary>
        /// Example: GET api/localization/getDictionary/de?fallbackLanguage=fr; fallbackLanguage is
        /// not in the route template, so it comes from the query string and defaults to "en".
        /// </summary>
        [Route("getDictionary/{languagePrefix}")]
        [HttpGet]
        public HttpResponseMessage GetDictionaryResponce(string languagePrefix, string fallbackLanguage = "en")
        {
            bool complete;
            // Only the server Localization resources are checked, without parent cultures, so
            // "de-AT" reports false even when "de" resources exist.
            var exists = LocaleExists(Localization.ResourceManager, languagePrefix);
            var dictionary = GetDictionary(languagePrefix, out complete, fallbackLanguage);
            var response = Request.CreateResponse(HttpStatusCode.OK, dictionary);
            // Both headers carry "True" or "False", the output of bool.ToString.
            response.Headers.Add("Localization-complete", complete.ToString());
            response.Headers.Add("Localization-exists", exists.ToString());
            return response;
        }

        /// <summary>
        /// Any exception here, including a null reference when there is no current HttpContext, is
        /// caught and logged as a warning, so constructing the controller never fails because of
        /// the session.
        /// </summary>
        private void CheckAspNetSession()
        {
            try
            {
                var session = HttpContext.Current.Session;
                if (session == null)
                {
                    throw new InvalidOperationException("ASP.NET session doesn't work in WebApi controllers. \"What if analysis\" will not work in this case.");
                }
            }
            catch (Exception exception)
            {
                Log.Warn(exception);
            }
        }

        /// <summary>
        /// Builds the server part of the dictionary from the fixed key list below. Each listed key
        /// takes its text from map, or from fallbackMap when map lacks it, and in that case
        /// isComplete becomes false. Example: if "Warning" exists only in fallbackMap, the result
        /// holds the fallback text and isComplete is false. A key found in neither map is dropped
        /// and does not affect isComplete.
        /// </summary>
        private Dictionary<string, string> Filter(Dictionary<string, string> map, Dictionary<string, string> fallbackMap, out bool isComplete)
        {
            // Repeated entries in this initializer collapse because HashSet.Add ignores
            // duplicates, so ToDictionary below sees each key once and cannot hit a duplicate-key
            // error.
            var keys = new HashSet<string>
            {
                "CalcMemberEditor_DialogCaption",
                "CalcMemberEditor_AddMember",
                "CalcMemberEditor_AddSet",
                "CalcMemberEditor_DeleteMember",
                "CalcMemberEditor_Clear",
                "CalcMemberEditor_NameLabel",
                "CalcMemberEditor_NameLabel",
                "CalcMemberEditor_ExpressionLabel",
                "CalcMemberEditor_MemberTab",
                "CalcMemberEditor_ScriptTab",
                "CalcMemberEditor_NonEmpty",
                "BackColor_Label",
                "ForeColor_Label",
                "CalcMemberEditor_FormatStringLabel",
                "CalcMemberEditor_ScriptLabel",
                "CalculationsListControl_CalculatedMembers_TreeNode",
                "CalculationsListControl_NamedSets_TreeNode",
                "DialogButton_Ok",
                "DialogButton_Cancel",
                "MdxDesigner_ExportLayout_ToolTip",
                "MdxDesigner_ImportLayout_ToolTip",
                "SaveAsDialog_Caption",
                "LoadDialog_Caption",
                "Folder",
                "ObjectDescriptionControl_Name",
                "ObjectDescriptionControl_Description",
                "Toolbar_DeleteButton_ToolTip",
                "Createfolder",
                "Foldereditor",
                "MdxDesigner_CalculatedMemberEditor_ToolTip",
                "MdxDesigner_ContextMenu_TabItem_Add",
                "MdxDesigner_ContextMenu_TabItem_Rename",
                "MdxDesigner_ContextMenu_TabItem_Delete",
                "CubeName_PropertyDesc",
                "MdxDesigner_ExecuteQuery_ToolTip",
                "ContextMenu_ShowMDX",
                "MdxDesigner_SettingDesigner_ToolTip",
                "MdxDesigner_ResetAll_ToolTip",
                "DataSourceInfoDialog_Caption",
                "MDXDesigner_Dialog_Caption_Setting",
                "MDXDesigner_Setting_CellSetCount",
                "MDXDesigner_Setting_UseVisualTotals",
                "MDXDesigner_Setting_GenerateCustomCalculated",
                "MDXDesigner_Setting_lbl_IncludeAllMembers",
                "MDXDesigner_Setting_lbl_UseCustomCalculationInDrillDown",
                "PivotGrid_BackButton_ToolTip",
                "PivotGrid_ToBeginButton_ToolTip",
                "PivotGrid_ForwardButton_ToolTip",
                "PivotGrid_ToEndButton_ToolTip",
                "Measures",
                "ObjectSaveDialog_NameIsEmpty_Message",
                "ObjectSaveDialog_AlreadyExist_Message",
                "Warning",
                "DialogButton_Yes",
                "DialogButton_No",
                "MdxDesigner_ConfirmCloseQuery",
                "Color_None",
                "ComboBoxItem_None",
                "Storage_Global",
                "Storage_User",
                "MdxDesigner_RunQueryAutomatic_ToolTip",
                "MDXDesigner_Setting_VisibleEmptyColumns",
                "MDXDesigner_Setting_VisibleEmptyRows",
                "PivotGrid_RotateAxesButton_ToolTip",
                "MdxDesigner_ShowMetadata_ToolTip",
                "MdxDesigner_ShowQueryDesigner_ToolTip",
                "Command_Export_Group",
                "Command_Export_ToExcel",
                "Command_Export_ToXML",
                "DockExtension_Chart",
                "DockExtension_ChartNo",
                "DockExtension_ChartaboveGrid",
                "DockExtension_ChartbelowGrid",
                "DockExtension_CharttorightofGrid",
                "DockExtension_CharttoleftofGrid",
                "DockExtension_ChartOnly",
                "MdxDesigner_ShowFilters_ToolTip",
                "PivotGrid_CellsConditionsDesignerButton_ToolTip",
                "CellsConditionsDesignerDialog_Caption",
                "Toolbar_NewButton_ToolTip",
                "Toolbar_DeleteButton_ToolTip",
                "Toolbar_DeleteAllButton_ToolTip",
                "MemberUniqueName_Label",
                "CellConditionDescr_NewStyle",
                "ComboBoxItem_None",
                "ValueCondition_Label",
                "CellConditionControl_AppearanceItem",
                "ConditionsDesigner_Appearance_Label",
                "CellConditionControl_ProgressBarItem",
                "CellConditionControl_ImageItem",
                "ShowValue_Check",
                "UseBackColor_Check",
                "UseForeColor_Check",
                "ShowImage_Check",
                "Image_Label",
                "DeleteCurrent_Question",
                "DeleteAll_Question",
                "PivotGrid_ClearQueryTransform_ToolTip",
                "Query",
                "Command_Writeback",
                "Command_Writeback_UseChangesCashe",
                "Command_Writeback_Enable",
                "Command_Writeback_ChangesCalculate",
                "Command_Writeback_ChangesDiscard",
                "Command_Writeback_ChangesPublish",
                "Command_Writeback_ChangesRollback",
                "Toolbar_ExportButton_ToolTip",
                "Command_Export_Group",
                "Toolbar_ImportButton_ToolTip",
                "Command_Report_New",
                "Command_Report_Open",
                "View",
                "MdxDesigner_ShowQuery_Header",
                "MdxDesigner_ResetAll_Header",
                "PivotGrid_RotateAxesButton_Header",
                "Olap_Calculations",
                "PivotGrid_Setting_Header",
                "Command_Writeback",
                "ContextMenu_Navigation",
                "Color_Black",
                "Color_Blue",
                "Color_Brown",
                "Color_Cyan",
                "Color_DarkGray",
                "Color_Gray",
                "Color_Green",
                "Color_Magenta",
                "Color_Orange",
                "Color_Purple",
                "Color_Red",
                "Color_White",
                "Color_Yellow",
                "Color_LightBlue",
                "Color_LightCyan",
                "Color_LightGoldenRodYellow",
                "Color_LightGrey",
                "Color_LightGreen",
                "Color_LightPink",
                "Color_LightSalmon",
                "Color_LightSeaGreen",
                "Color_LightSkyBlue",
                "Color_LightSlateGray",
                "Color_LightSteelBlue",
                "Color_LightYellow",
                "MdxDesigner_FilterArea_Caption",
                "MdxDesigner_DataArea_Caption",
                "MdxDesigner_ColumnsArea_Caption",
                "MdxDesigner_RowsArea_Caption",
                "MeasureGroup_All",
                "KPIS",
                "Measures",
                "CalculationsListControl_NamedSets_TreeNode",
                "FilterBuilder_Caption",
                "FilterControl_Caption",
                "MemberChoice_Caption",
                "FilterControl_Label_FilterType",
                "LabelFilter_Name",
                "ValueFilter_Name",
                "TopFilter_Name",
                "FilterControl_Label_FilterSettings",
                "Olap_Caption",
                "Olap_Name",
                "Olap_UniqueName",
                "ValueFilter_Equal",
                "ValueFilter_NotEqual",
                "ValueFilter_Greater",
                "ValueFilter_GreaterOrEqual",
                "ValueFilter_Less",
                "ValueFilter_LessOrEqual",
                "ValueFilter_Between",
                "ValueFilter_BetweenNotIncluding",
                "ValueFilter_NotBetween",
                "ValueFilter_NotBetweenNotIncluding",
                "LabelFilter_BeginWith",
                "LabelFilter_NotBeginWith",
                "LabelFilter_EndWith",
                "LabelFilter_NotEndWith",
                "LabelFilter_Contain",
                "LabelFilter_NotContain",
                "Filter_Label_And",
                "Filter_Target_Items",
                "Filter_Target_Percent",
                "Filter_Target_Sum",
                "Filter_Type_Top",
                "Filter_Type_Bottom",
                "MeasureChoice_Caption",
                "MemberChoice_Refresh_ToolTip",
                "MemberChoice_ClearSelection_ToolTip",
                "MemberChoice_ContextMenu_SelectSelf",
                "MemberChoice_ContextMenu_SelectChildren",
                "MemberChoice_LoadNext",
                "Loading",
                "MdxDesigner_ValuesNode_Caption",
                "MdxDesigner_Calculations",
                "Find",
                "Filter_Label_By",
                "Filter_Label_And",
                "MdxDesigner_ActiveFilters",
                "MdxDesigner_ContextMenu_CancelFilter",
                "All",
                "PivotGrid_DrillDown",
                "PivotGrid_Expand",
                "PivotGrid_Collapse",
                "PivotDesigner_DrillDownBy",
                "PivotGrid_DetalizeWithParent",
                "ContextMenu_ShowMemberProperties",
                "ContextMenu_Properties",
                "MemberPropertiesDialog_Caption",
                "CustomPropertiesDialog_Caption",
                "ContextMenu_SortingDetails",
                "Sorting_Columns",
                "Sorting_Rows",
                "Sorting_Ascending_Label",
                "Sorting_Descending_Label",
                "Filter_Add_ToLevel",
                "Filter_Add_Top_Type",
                "Filter_Add_LogicalGroup_Type",
                "Filter_Add_Value_Type",
                "Filter_Add_Caption_Type",
                "Delete",
                "OperationType_And",
                "OperationType_Or",
                "OperationType_NotAnd",
                "OperationType_NotOr",
                "SortingBy_Property",
                "SortingBy_Context",
                "Caption",
                "Sorting_Ascending_Label",
                "Sorting_None_Label",
                "ContextMenu_DrillThrough",
                "DrillthroughDialog_Caption",
                "CellValue_Label",
                "ValueDeliveryControl_DeliveredCellSettings",
                "ValueDeliveryControl_Member",
                "ValueDeliveryControl_Hierarchy",
                "PivotGrid_ExportToExcelButton_ToolTip",
                "Sorting_Descending_Label",
                "MemberChoice_State_Selected_Self",
                "MemberChoice_State_Selected_Selected_Children",
                "MemberChoice_State_Selected_With_Children",
                "MemberChoice_State_Selected_With_Descendants",
                "MemberChoice_State_Selected_Selected_By_Parent_With_Descendants_Has_Excluded",
                "MemberChoice_State_Selected_With_Descendants_Has_Exclude",
                "MemberChoice_State_Selected_By_Parent_With_Descendants",
                "MemberChoice_ShowMemberProperties_ToolTip",
                "CellPropertiesDialog_Caption",
                "Tuple",
                "ContextMenu_DetailedCellsAnalysis_FilterAxis",
                "ContextMenu_DetailedCellsAnalysis_CurrentSruct",
                "PivotGrid_HeaderText",
                "PivotGrid_FooterText",
                "ContextMenu_Copy",
                "ContextCmd_SelectAll",
                "MdxDesigner_ContextMenu_TabItem_CreateCopy",
            };
            // Captured by the value lambda; ToDictionary runs eagerly, so this holds its final
            // value before it is copied to isComplete.
            var complete = true;
            // A key that no resource holds (its neutral text is not known) is left out.
            var dict = keys.Where(key => map.ContainsKey(key) || fallbackMap.ContainsKey(key)).ToDictionary(key => key, key =>
            {
                if (!map.ContainsKey(key))
                    complete = false;
                return !map.ContainsKey(key) ? fallbackMap[key] : map[key];
            });
            isComplete = complete;
            return dict;
        }

        /// <summary>
        /// Loads one culture's resource set as a string map without walking to parent cultures, so
        /// a language with no resources of its own yields null instead of silently returning
        /// neutral texts. Only in that case is isComplete cleared and fallbackLanguage loaded, this
        /// time with parents allowed. This method only ever sets isComplete to false and never back
        /// to true. Example: "xx" has no resources and fallback is "", so the invariant resources
        /// are returned and isComplete becomes false.
        /// </summary>
        public Dictionary<string, string> GetMap(ResourceManager rm, string languagePrefix, ref bool isComplete, string fallbackLanguage = "")
        {
            var resourceSet = rm.GetResourceSet(new CultureInfo(languagePrefix), createIfNotExists: true, tryParents: false);
            if (resourceSet == null)
            {
                isComplete = false;
                resourceSet = rm.GetResourceSet(new CultureInfo(fallbackLanguage), createIfNotExists: true, tryParents: true);
        }
            // Keys and values are turned into strings with ToString, so non-string resources
            // appear as their ToString text.
            var map = resourceSet.Cast<DictionaryEntry>().ToDictionary(item => item.Key.ToString(), item => item.Value.ToString());
            return map;
        }

        /// <summary>
        /// "en" is checked as the invariant culture, matching the mapping GetDictionary uses.
        /// </summary>
        public bool LocaleExists(ResourceManager rm, string languagePrefix)
        {
            if (languagePrefix == "en")
                languagePrefix = "";
            return rm.GetResourceSet(new CultureInfo(languagePrefix), true, false) != null;
        }

        /// <summary>
        /// Merges four maps: the requested and fallback languages, each read from the server
        /// Localization and the ClientLocalization resource managers. Server texts are limited to
        /// Filter's key list. Client texts cover every key of the fallback client set, preferring
        /// the requested language's text. Marked protected virtual so a subclass can supply the
        /// dictionary another way.
        /// </summary>
        protected virtual Dictionary<string, string> GetDictionary(string languagePrefix, out bool isComplete, string fallbackLanguage = "en")
        {
            if (languagePrefix == "en")
                languagePrefix = "";
            if (fallbackLanguage == "en")
                fallbackLanguage = "";
            
            isComplete = true;
            // map and clientMap use the requested language; when it has no resources, the whole
            // set is replaced by fallbackLanguage.
            var map = GetMap(Localization.ResourceManager, languagePrefix, ref isComplete, fallbackLanguage);
            var clientMap = GetMap(ClientLocalization.ResourceManager, languagePrefix, ref isComplete, fallbackLanguage);

            // The fallback maps use the invariant resources as their own fallback when
            // fallbackLanguage has none.
            var fallbackMap = GetMap(Localization.ResourceManager, fallbackLanguage, ref isComplete, "");
            var fallbackClientMap = GetMap(ClientLocalization.ResourceManager, fallbackLanguage, ref isComplete, "");

            // Filter's out value replaces whatever the GetMap calls set, so a whole-set fallback
            // above does not by itself mark the result incomplete; only keys missing from map do,
            // together with the client loop below.
            map = Filter(map, fallbackMap, out isComplete);

            // Driven by the fallback client keys, so a key present only in clientMap is not
            // included in the result.
            foreach (var kv in fallbackClientMap)
            {
                if (!clientMap.ContainsKey(kv.Key))
                {
                    // A single client key missing from the requested language marks the whole
                    // dictionary incomplete.
                    isComplete = false;
                }
                var val = clientMap.ContainsKey(kv.Key) ? clientMap[kv.Key] : fallbackClientMap[kv.Key];
                map.Add(kv.Key, val);
            }
            return map;
        }
    }
}
