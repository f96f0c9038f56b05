/*
 * Virtualizing table panel for the pivot grid that raises Measured after every base measure pass.
 * For each generated cell that is a PivotGridCellRangeControl, it stores both the desired and the
 * actual cell range on the control. ArrangeOverride only returns the base result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridPanel : VirtualizingTablePanel
    {
        public event EventHandler Measured;
        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);
            return size;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = base.MeasureOverride(availableSize);
            // Raised after the base measure, so handlers see the finished layout.
            OnMeasured();
            return size;
        }

        protected override void OnCellControlGenerated(UIElement cellControl, ICellRange desiredCellRange, ICellRange actualCellRange)
        {
            base.OnCellControlGenerated(cellControl, desiredCellRange, actualCellRange);

            var cellRangeControl = cellControl as PivotGridCellRangeControl;
            // Other kinds of generated cells get no ranges.
            if (cellRangeControl == null)
                return;

            cellRangeControl.CellRange = desiredCellRange;
            cellRangeControl.ActualCellRange = actualCellRange;
        }

        protected virtual void OnMeasured()
        {
            // Copying the delegate first keeps a handler removed between the check and the call
            // from causing a null invocation.
            EventHandler ev = Measured;
            if (ev != null)
                ev(this, EventArgs.Empty);
        }
    }
}
