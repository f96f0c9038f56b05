/*
 * Produces pivot grid data cells by taking a control from the inherited pool and binding it to the
 * CellData of the range passed in.
 */
using garsaNex.UI.Panels.TablePanel;
using garsaNex.UI.Controls;
using garsaNex.Core.Monads;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridCellGenerator : CellGeneratorBase<PivotGridCellControl>
    {
        protected override PivotGridCellControl GenerateCellImpl(CellRange cellRange)
        {
            var cellControl = _pool.GetElement(0);

            // Only a DataCellRange is accepted; any other range type throws InvalidCastException
            // on this cast.
            cellControl.CellData = ((DataCellRange) cellRange).CellData;
            return cellControl;
        }
    }
}
