namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Этот интерфейс описывает контроллер таблицы PivotGrid.
    /// </summary>
    public interface IPivotGridController
    {
        /// <summary>
        /// Описание панели с информацией о заголовках столбцов.
        /// </summary>
        IPivotGridPanelDescription ColumnMembersDefinition { get; }

        /// <summary>
        /// Описание панели с информацией о заголовках строк.
        /// </summary>
        IPivotGridPanelDescription RowMembersDefinition { get; }

        /// <summary>
        /// Описание панели с информацией о ячейках.
        /// </summary>
        IPivotGridPanelDescription CellsDefinition { get; }

        /// <summary>
        /// Описание панели с информацией о заголовках строк.
        /// </summary>
        IPivotGridPanelDescription RowMemberHeaderDefinition { get; }

        /// <summary>
        /// Возвращает контроллер прокрутки.
        /// </summary>
        PivotGridScrollController ScrollController { get; }
    }
}
