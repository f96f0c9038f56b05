namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и проч.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ControlLocalization {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ControlLocalization() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlLocalization", typeof(ControlLocalization).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить новые позиции, не связанные с родительским членом.
        /// </summary>
        public static string AddElementsCopyStructureMode {
            get {
                return ResourceManager.GetString("AddElementsCopyStructureMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить новые позиции, связанные с родительским членом.
        /// </summary>
        public static string AddElementsGenerateStructureMode {
            get {
                return ResourceManager.GetString("AddElementsGenerateStructureMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить новые разложения,  по родительским членам..
        /// </summary>
        public static string AddElementsGenerateStructureModeNoSubcube {
            get {
                return ResourceManager.GetString("AddElementsGenerateStructureModeNoSubcube", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение ячейки может быть только числовым или пустым.
        /// </summary>
        public static string CellEmptyValueValidationError {
            get {
                return ResourceManager.GetString("CellEmptyValueValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение ячейки не является числом или пусто.
        /// </summary>
        public static string CellNotNumberValidationError {
            get {
                return ResourceManager.GetString("CellNotNumberValidationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Копировать.
        /// </summary>
        public static string ContextMenuDataCopy {
            get {
                return ResourceManager.GetString("ContextMenuDataCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вырезать.
        /// </summary>
        public static string ContextMenuDataCut {
            get {
                return ResourceManager.GetString("ContextMenuDataCut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить.
        /// </summary>
        public static string ContextMenuDataDeleteComment {
            get {
                return ResourceManager.GetString("ContextMenuDataDeleteComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Редактировать..
        /// </summary>
        public static string ContextMenuDataEditComment {
            get {
                return ResourceManager.GetString("ContextMenuDataEditComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить.
        /// </summary>
        public static string ContextMenuDataPaste {
            get {
                return ResourceManager.GetString("ContextMenuDataPaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить вычисляемый член.
        /// </summary>
        public static string ContextMenuHeaderAddCalculatedMember {
            get {
                return ResourceManager.GetString("ContextMenuHeaderAddCalculatedMember", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавить новые позиции.
        /// </summary>
        public static string ContextMenuHeaderAddNewPosition {
            get {
                return ResourceManager.GetString("ContextMenuHeaderAddNewPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить позицию.
        /// </summary>
        public static string ContextMenuHeaderRemovePosition {
            get {
                return ResourceManager.GetString("ContextMenuHeaderRemovePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заменить на перетаскиваемый.
        /// </summary>
        public static string ContextMenuHeaderReplaceMemberDataTransferData {
            get {
                return ResourceManager.GetString("ContextMenuHeaderReplaceMemberDataTransferData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на выбрать.
        /// </summary>
        public static string ContextMenuHeaderSelect {
            get {
                return ResourceManager.GetString("ContextMenuHeaderSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбрать с подчиненными.
        /// </summary>
        public static string ContextMenuHeaderSelectWithDepedent {
            get {
                return ResourceManager.GetString("ContextMenuHeaderSelectWithDepedent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Показать доп. свойства.
        /// </summary>
        public static string ContextMenuHeaderShowCustomProps {
            get {
                return ResourceManager.GetString("ContextMenuHeaderShowCustomProps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Показать свойства.
        /// </summary>
        public static string ContextMenuHeaderShowProperties {
            get {
                return ResourceManager.GetString("ContextMenuHeaderShowProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибки.
        /// </summary>
        public static string ErrorCells {
            get {
                return ResourceManager.GetString("ErrorCells", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Измерение не найдено..
        /// </summary>
        public static string ExceptionNotFoundHierarchyException {
            get {
                return ResourceManager.GetString("ExceptionNotFoundHierarchyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Справочник занесен без учета изменений в расчётных показателях.
        ///Обработка новых данных может занять некоторое время..
        /// </summary>
        public static string ExportToExcel_UncommittedDataQuestion {
            get {
                return ResourceManager.GetString("ExportToExcel_UncommittedDataQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Столбцы и строки должны быть расположены на осях..
        /// </summary>
        public static string InvalidCellSetStructure {
            get {
                return ResourceManager.GetString("InvalidCellSetStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Область вставки не соответствует области из буфера..
        /// </summary>
        public static string PasteInvalidAreaException {
            get {
                return ResourceManager.GetString("PasteInvalidAreaException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставка невозможна, т.к. область вставки содержит только для чтения..
        /// </summary>
        public static string PasteReadonlyCellsException {
            get {
                return ResourceManager.GetString("PasteReadonlyCellsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставка строк.
        /// </summary>
        public static string PivotEditor_AddNewRowItems {
            get {
                return ResourceManager.GetString("PivotEditor_AddNewRowItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставка строк.
        /// </summary>
        public static string PivotEditor_AddRowsDialog {
            get {
                return ResourceManager.GetString("PivotEditor_AddRowsDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Замена строки не поддерживается..
        /// </summary>
        public static string ReplaceRowCommandCanNotChange {
            get {
                return ResourceManager.GetString("ReplaceRowCommandCanNotChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для строки {0} выполнены правки в ранее введенных данных.
        ///Альтернативная строка будет включать подитоги по имеющимся и новым данным, что может привести к  значительному росту объема вводимых данных, а также загрузки базы. 
        ///Продолжить?..
        /// </summary>
        public static string ReplaceRowCommandHasChangesWarning {
            get {
                return ResourceManager.GetString("ReplaceRowCommandHasChangesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указанная строка уже присутствует в данном столбце по измерениям {0}..
        /// </summary>
        public static string ReplaceRowCommandRowAlreadyExists {
            get {
                return ResourceManager.GetString("ReplaceRowCommandRowAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмена.
        /// </summary>
        public static string ToolBarCancel {
            get {
                return ResourceManager.GetString("ToolBarCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Динамическая таблица.
        /// </summary>
        public static string ToolBarDynamicPivotGrid {
            get {
                return ResourceManager.GetString("ToolBarDynamicPivotGrid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт в Excel.
        /// </summary>
        public static string ToolBarExportToExcel {
            get {
                return ResourceManager.GetString("ToolBarExportToExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск.
        /// </summary>
        public static string ToolBarFind {
            get {
                return ResourceManager.GetString("ToolBarFind", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Горизонтальный курсор.
        /// </summary>
        public static string ToolBarFixArea {
            get {
                return ResourceManager.GetString("ToolBarFixArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сгруппировать повторяющиеся..
        /// </summary>
        public static string ToolBarGroupMembers {
            get {
                return ResourceManager.GetString("ToolBarGroupMembers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Таблица.
        /// </summary>
        public static string ToolBarPivotEditor {
            get {
                return ResourceManager.GetString("ToolBarPivotEditor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перерасчет.
        /// </summary>
        public static string ToolBarRecalculate {
            get {
                return ResourceManager.GetString("ToolBarRecalculate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        public static string ToolBarSave {
            get {
                return ResourceManager.GetString("ToolBarSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на  Ранее введенные данные представлены без учета новых позиций. В случае, если будет принято решение об использовании новых позиций, может потребоваться перерасчет итогов, что занимает некоторое время..
        /// </summary>
        public static string UpdateSceletonNotInsetedPositions {
            get {
                return ResourceManager.GetString("UpdateSceletonNotInsetedPositions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка получения данных по указанной структуре.
        ///Сообщение об ошибке {0}..
        /// </summary>
        public static string UserMessageErrorNotLoadDataBaseOnStructure {
            get {
                return ResourceManager.GetString("UserMessageErrorNotLoadDataBaseOnStructure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка получения структуры таблицы.
        ///Сообщение об ошибке {0}..
        /// </summary>
        public static string UserMessageErrorNotLoadStructureBaseOnSet {
            get {
                return ResourceManager.GetString("UserMessageErrorNotLoadStructureBaseOnSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На основе выбранных.
        /// </summary>
        public static string ViewsSettingsAdditionControlChildrenBasedOnSets {
            get {
                return ResourceManager.GetString("ViewsSettingsAdditionControlChildrenBasedOnSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скопировать на нижний уровень.
        /// </summary>
        public static string ViewsSettingsAdditionControlCopyStructureBottom {
            get {
                return ResourceManager.GetString("ViewsSettingsAdditionControlCopyStructureBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На основе текущего (родителя).
        /// </summary>
        public static string ViewsSettingsAdditionControlOnlyOneParent {
            get {
                return ResourceManager.GetString("ViewsSettingsAdditionControlOnlyOneParent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим вставки позиций.
        /// </summary>
        public static string ViewsSettingsAdditionControlParentNodes {
            get {
                return ResourceManager.GetString("ViewsSettingsAdditionControlParentNodes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Режим вставки.
        /// </summary>
        public static string ViewsSettingsAdditionControlSetting {
            get {
                return ResourceManager.GetString("ViewsSettingsAdditionControlSetting", resourceCulture);
            }
        }
    }
}
