/*
 * Makes the base provider's Init fill the grid with editable PivotEditorDataCellRange objects,
 * each one column and one row wide at its own position.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using garsaNex.UI.Panels.TablePanel;
    using Lanvafen.Olap.Core.Data;
    using PivotTable;


    public class PivotEditorDataCellRangeProvider : CellSetRangeProvider
    {
        protected override CellRange CreateCellRange(int column, int row, CellData cellData)
        {
            return new PivotEditorDataCellRange(cellData)
            {
                Column = column, 
                Row = row, 
                ColumnSpan = 1, 
                RowSpan = 1 
            };
        }
    }
}
