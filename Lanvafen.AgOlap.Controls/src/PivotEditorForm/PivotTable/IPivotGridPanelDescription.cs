using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Этот интерфейс определяет описание панели PivotGrid, указывая
    /// с помощью каких типов задаются ячейки, и предоставляя описание строк
    /// и столбцов.
    /// </summary>
    public interface IPivotGridPanelDescription
    {
        /// <summary>
        /// Объект, который предоставляет список элементов <see cref="CellRange"/>
        /// содержащих информацию о количестве ячеек таблицы.
        /// </summary>
        ICellRangeProvider CellRangeProvider { get; }

        /// <summary>
        /// Объект, который формирует ячейки определенного типа.
        /// </summary>
        CellGenerator CellGenerator { get; }

        /// <summary>
        /// Описательная информация о строках и столбцах.
        /// </summary>
        TableDefinitionView TableDefinition { get; }
    }
}
