/*
 * Base cell control that stores an ICellRange and calls OnCellRangeChanged with the previous value
 * only when a different range is assigned. It also carries a panel reference and an actual range,
 * both set internally.
 */
using System.Windows.Controls;
using garsaNex.UI.Panels.TablePanel;
using Lanvafen.AgOlap.Controls;
using System.Windows;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    /// <summary>
    /// Базовый элемент управления.
    /// </summary>
    public class CellRangeControl : Control
    {
        private ICellRange _cellRange;

        /// <summary>
        /// Адаптер ячейки.
        /// </summary>
        public ICellRange CellRange
        {
            get { return _cellRange; }
            set
            {
                // For an interface type, == is reference equality, so assigning the same instance
                // again skips the hook.
                if (_cellRange == value)
                    return;

                var oldCellRange = _cellRange;
                _cellRange = value;
                OnCellRangeChanged(oldCellRange);
            }
        }

        protected virtual void OnCellRangeChanged(ICellRange oldCellRange)
        {
        }

        internal VirtualizingTablePanel Panel { get; set; }
        public ICellRange ActualCellRange { get; internal set; }
    }
}
