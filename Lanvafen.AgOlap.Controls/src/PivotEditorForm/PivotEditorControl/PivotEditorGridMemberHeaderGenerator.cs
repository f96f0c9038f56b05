/*
 * Creates the editor's header cells, either hierarchy headers or property headers, picked by the
 * type of the cell range. The ControlType value also serves as the pool id. GenerateCellImpl's
 * requests and the switch in CreateElement must therefore use the same numbers.
 */
using System;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable;
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public class PivotEditorGridMemberHeaderGenerator : CellGeneratorBase<PivotGridCellRangeControl> 
    {
        private enum ControlType
        {
            MemberHeader,
            PropertyHeader
        }

        protected override PivotGridCellRangeControl CreateElement(int id)
        {
            switch ((ControlType)id)
            {
                case ControlType.MemberHeader:
                    return new PivotEditorGridMemberHeaderControl();
                case ControlType.PropertyHeader:
                    return new PivotEditorGridPropertyHeaderControl();
                default:
                    // Only the two ControlType ids are valid.
                    throw new ArgumentException();
            }
        }

        protected override PivotGridCellRangeControl GenerateCellImpl(CellRange cellRange)
        {
            if (cellRange is HierarchyHeaderDescriptionCellRange)
            {
                // The pool id picks the control type, so this cast matches the range type checked
                // above.
                var control = (PivotEditorGridMemberHeaderControl)_pool.GetElement((int)ControlType.MemberHeader);
                control.CellRange = cellRange;
                return control;
            }
            if (cellRange is PropertyHeaderDescriptionCellRange)
            {
                var control = (PivotEditorGridPropertyHeaderControl)_pool.GetElement((int)ControlType.PropertyHeader);
                control.CellRange = cellRange;
                return control;
            }

            // Any other kind of cell range is rejected.
            throw new ArgumentException();
        }
    }
}
