using System.Collections.Generic;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Предоставляет список элементов <see cref="CellRange"/>, из которых надо
    /// формировать строки <see cref="TableRow"/>.
    /// </summary>
    public interface ICellRangeProvider
    {
        /// <summary>
        /// Возвращает итератор, который позволяет обойти
        /// элементы CellRange, необходимые, чтобы добавить часть ячеек
        /// в определенную позицию таблицы.
        /// </summary>
        IEnumerable<CellRange> EnumerateCellRanges(int column, int row, int columnSpan, int rowSpan);

        /// <summary>
        /// Both counts are read-only, so only the provider decides its size.
        /// </summary>
        int ColumnCount { get; }
        int RowCount { get; }
    }
}
