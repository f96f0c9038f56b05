/*
 * Grid range holding one cell's data. It is read-only unless the cell has a value whose CanUpdate
 * is true, so a missing value counts as read-only.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using garsaNex.Core.Monads;
    using garsaNex.UI.Panels.TablePanel;

    using Lanvafen.Olap.Core.Data;


    public class DataCellRange : CellRange
    {
        private readonly CellData _cellData;

        public DataCellRange(CellData cellData)
        {
            _cellData = cellData;
        }

        public CellData CellData
        {
            get { return _cellData; }
        }

        public bool IsReadonly
        {
            get { return !_cellData.With(c => c.Value).Return(c => c.CanUpdate, false); }
        }
    }
}
