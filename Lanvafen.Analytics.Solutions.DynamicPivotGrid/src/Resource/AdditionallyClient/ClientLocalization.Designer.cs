namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid.Resource.AdditionallyClient {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ClientLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ClientLocalization() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lanvafen.Analytics.Solutions.DynamicPivotGrid.Resource.AdditionallyClient.ClientLoc" +
                            "alization", typeof(ClientLocalization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ButtonCheckConnection {
            get {
                return ResourceManager.GetString("ButtonCheckConnection", resourceCulture);
            }
        }
        
        public static string ButtonCheckingConnection {
            get {
                return ResourceManager.GetString("ButtonCheckingConnection", resourceCulture);
            }
        }
        
        public static string ConnectionString_ShowExceptionButton {
            get {
                return ResourceManager.GetString("ConnectionString_ShowExceptionButton", resourceCulture);
            }
        }
        
        public static string ConnectionStringPlaceHolder {
            get {
                return ResourceManager.GetString("ConnectionStringPlaceHolder", resourceCulture);
            }
        }
        
        public static string ConnectionStringStatusBad {
            get {
                return ResourceManager.GetString("ConnectionStringStatusBad", resourceCulture);
            }
        }
        
        public static string ConnectionStringStatusGood {
            get {
                return ResourceManager.GetString("ConnectionStringStatusGood", resourceCulture);
            }
        }
        
        public static string CubeChoiceControl_ButtonRefreshCubes {
            get {
                return ResourceManager.GetString("CubeChoiceControl_ButtonRefreshCubes", resourceCulture);
            }
        }
        
        public static string CubeChoiceControl_ErrorLoadingCubes {
            get {
                return ResourceManager.GetString("CubeChoiceControl_ErrorLoadingCubes", resourceCulture);
            }
        }
        
        public static string CubeChoiceControl_LoadingCubesMessage {
            get {
                return ResourceManager.GetString("CubeChoiceControl_LoadingCubesMessage", resourceCulture);
            }
        }
        
        public static string EditConnection {
            get {
                return ResourceManager.GetString("EditConnection", resourceCulture);
            }
        }
        
        public static string EditFolderWindow_AlreadyExist {
            get {
                return ResourceManager.GetString("EditFolderWindow_AlreadyExist", resourceCulture);
            }
        }
        
        public static string EditPageWindow_AlreadyExist {
            get {
                return ResourceManager.GetString("EditPageWindow_AlreadyExist", resourceCulture);
            }
        }
        
        public static string EditPageWindow_Title {
            get {
                return ResourceManager.GetString("EditPageWindow_Title", resourceCulture);
            }
        }
        
        public static string EditPageWindow_WarningCubeNameIsEmpty {
            get {
                return ResourceManager.GetString("EditPageWindow_WarningCubeNameIsEmpty", resourceCulture);
            }
        }
        
        public static string LayoutsOfDesignerButton_ToolTip {
            get {
                return ResourceManager.GetString("LayoutsOfDesignerButton_ToolTip", resourceCulture);
            }
        }
        
        public static string LoadPanel_DeleteFolder {
            get {
                return ResourceManager.GetString("LoadPanel_DeleteFolder", resourceCulture);
            }
        }
        
        public static string LoadPanel_DeleteReport {
            get {
                return ResourceManager.GetString("LoadPanel_DeleteReport", resourceCulture);
            }
        }
        
        public static string LoadPanel_GetData {
            get {
                return ResourceManager.GetString("LoadPanel_GetData", resourceCulture);
            }
        }
        
        public static string LoadPanel_GetMetadata {
            get {
                return ResourceManager.GetString("LoadPanel_GetMetadata", resourceCulture);
            }
        }
        
        public static string LoadPanel_GetReport {
            get {
                return ResourceManager.GetString("LoadPanel_GetReport", resourceCulture);
            }
        }
        
        public static string LoadPanel_GetReports {
            get {
                return ResourceManager.GetString("LoadPanel_GetReports", resourceCulture);
            }
        }
        
        public static string LoadPanel_SaveFolder {
            get {
                return ResourceManager.GetString("LoadPanel_SaveFolder", resourceCulture);
            }
        }
        
        public static string MemberChoice_CancelSearchResult_ToolTip {
            get {
                return ResourceManager.GetString("MemberChoice_CancelSearchResult_ToolTip", resourceCulture);
            }
        }
        
        public static string MemberChoice_ContextMenu_SelectDescendants {
            get {
                return ResourceManager.GetString("MemberChoice_ContextMenu_SelectDescendants", resourceCulture);
            }
        }
        
        public static string MemberChoice_MembersFound {
            get {
                return ResourceManager.GetString("MemberChoice_MembersFound", resourceCulture);
            }
        }
        
        public static string NewReport {
            get {
                return ResourceManager.GetString("NewReport", resourceCulture);
            }
        }
        
        public static string NewReportWindow_captionName {
            get {
                return ResourceManager.GetString("NewReportWindow_captionName", resourceCulture);
            }
        }
        
        public static string NewReportWindow_cubeName {
            get {
                return ResourceManager.GetString("NewReportWindow_cubeName", resourceCulture);
            }
        }
        
        public static string NewReportWindow_Title {
            get {
                return ResourceManager.GetString("NewReportWindow_Title", resourceCulture);
            }
        }
        
        public static string Settings_LoadStateFromHistory {
            get {
                return ResourceManager.GetString("Settings_LoadStateFromHistory", resourceCulture);
            }
        }
        
        public static string ShowExceptionWindowTitle {
            get {
                return ResourceManager.GetString("ShowExceptionWindowTitle", resourceCulture);
            }
        }
        
        public static string ViewLayout_Layout0 {
            get {
                return ResourceManager.GetString("ViewLayout_Layout0", resourceCulture);
            }
        }
        
        public static string ViewLayout_Layout1 {
            get {
                return ResourceManager.GetString("ViewLayout_Layout1", resourceCulture);
            }
        }
        
        public static string ViewLayout_Layout2 {
            get {
                return ResourceManager.GetString("ViewLayout_Layout2", resourceCulture);
            }
        }
        
        public static string ViewLayout_Layout3 {
            get {
                return ResourceManager.GetString("ViewLayout_Layout3", resourceCulture);
            }
        }
        
        public static string ViewLayout_Layout4 {
            get {
                return ResourceManager.GetString("ViewLayout_Layout4", resourceCulture);
            }
        }
    }
}
