/*
 * Extends the pivot grid panel with a selection frame drawn above the cells and with raising of
 * the focused cell. Setting Selection passes the range to the frame control, shows or hides the
 * frame, and invalidates measure. In each measure pass, after the base layout, the frame's edges
 * are recomputed. The selection is intersected with each of the four areas: fixed corner, fixed
 * columns, fixed rows and variable. An edge is drawn if, in any area, it matches the
 * intersection's edge. Example: a selection over columns 3 to 8 meeting an area over columns 5 to
 * 10 gives columns 5 to 8, so that area turns on the right edge but not the left.
 */
using System.Windows;
using System.Windows.Controls;
using garsaNex.XamlCore;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridCellsPanel : PivotGridPanel
    {
        /// <summary>
        /// One above CellZIndex, so the frame draws over ordinary cells.
        /// </summary>
        public static readonly int SelectionZIndex = CellZIndex + 1;

        private readonly PivotGridSelectionControl _selectionControl = new PivotGridSelectionControl();

        private ICellRange _selection;

        private bool _isSelectionControlVisible;

        public PivotGridCellsPanel()
        {
            Children.Add(_selectionControl);
            // The frame starts visible, so the first null Selection hides it through the setter's
            // change check.
            _isSelectionControlVisible = true;
            Canvas.SetZIndex(_selectionControl, SelectionZIndex);
            AddControl(_selectionControl);
        }

        public ICellRange Selection
        {
            get { return _selection; }
            set
            {
                _selection = value;
                _selectionControl.CellRange = value;
                IsSelectionControlVisible = value != null;
                OnSelectionChanged();
            }
        }

        public ICellRange FocusRange
        {
            get;
            set;
        }

        private bool IsSelectionControlVisible
        {
            get { return _isSelectionControlVisible; }
            set
            {
                if (_isSelectionControlVisible == value)
                    return;

                _isSelectionControlVisible = value;
                _selectionControl.Visibility = garsaNex.XamlCore.Common.ToVisibility(_isSelectionControlVisible);
            }
        }

        private void UpdateSelectionControl()
        {
            MaskBorderThickness mbt = _selectionControl.MaskBorderThickness;
            // All edges are cleared first because the area checks below can only turn edges on;
            // otherwise edges from an earlier pass would stay.
            mbt.DisableAll();

            UpdateSelectionMaskThickness(mbt, Selection, FixedAreaRange);
            UpdateSelectionMaskThickness(mbt, Selection, FixedColumnsRange);
            UpdateSelectionMaskThickness(mbt, Selection, FixedRowsRange);
            UpdateSelectionMaskThickness(mbt, Selection, VariableRange);

        }

        private void UpdateSelectionMaskThickness(
            MaskThickness mt,
            ICellRange selectionRange, ICellRange visibleAreaRange)
        {
            // A missing selection or area adds no edges.
            if ((selectionRange == null) || (visibleAreaRange == null))
                return;

            ICellRange range = visibleAreaRange.Intersect(selectionRange);
            if (range == null)
                return;

            // Each |= lets any one area switch an edge on, and no area can switch it off.
            mt.Left |= (selectionRange.GetLeftColumn() == range.GetLeftColumn());
            mt.Top |= (selectionRange.GetTopRow() == range.GetTopRow());
            mt.Right |= (selectionRange.GetRightColumn() == range.GetRightColumn());
            mt.Bottom |= (selectionRange.GetBottomRow() == range.GetBottomRow());
        }

        protected override void OnMeasureCell(PivotGridCellRangeControl cell, ICellRange desiredCellRange, ICellRange actualCellRange)
        {
            base.OnMeasureCell(cell, desiredCellRange, actualCellRange);

            // A cell is raised when its actual range contains the focus range, so a merged cell
            // holding the focus is raised as a whole.
            bool isFocused = ((FocusRange != null) && actualCellRange.Contains(FocusRange));
            Canvas.SetZIndex(cell, isFocused ? FocusedCellZIndex : CellZIndex);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = base.MeasureOverride(availableSize);
            // Runs after the base measure so the edges use the area ranges as they stand after
            // that pass.
            UpdateSelectionControl();
            return size;
        }

        private void OnSelectionChanged()
        {
            // Edges are recomputed in the measure pass this triggers.
            InvalidateMeasure();
        }

    }
}
