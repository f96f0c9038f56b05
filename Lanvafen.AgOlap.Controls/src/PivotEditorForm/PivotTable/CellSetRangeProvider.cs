/*
 * Builds and serves the grid's cell ranges from a cell set. Init sizes a column-by-row array from
 * the first two axes and fills it through CreateCellRange, which subclasses override to supply
 * their own range type. The lookup methods read that array, so Init must run before them.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using System.Collections.Generic;

    using garsaNex.Core.Monads;
    using garsaNex.UI.Panels.TablePanel;
    
    using Lanvafen.Olap.Core.Data;


    public class CellSetRangeProvider : ICellRangeProvider
    {
        private CellRange[,] _cellSetData;

        /// <summary>
        /// The default range is a single cell at the given column and row that wraps its cell data.
        /// </summary>
        protected virtual CellRange CreateCellRange(int column, int row, CellData cellData)
        {
            return new DataCellRange(cellData)
                {
                    Column = column,
                    Row = row,
                    ColumnSpan = 1,
                    RowSpan = 1
                };
        }

        #region ICellRangeProvider implementation

        public int ColumnCount { get; private set; }
        public int RowCount { get; private set; }

        public CellRange GetCellRange(int column, int row)
        {
            // The array is indexed column first. This throws if Init has not run or the position
            // lies outside the grid.
            return _cellSetData[column, row];
        }

        public IEnumerable<CellRange> EnumerateCellRanges(int column, int row, int columnSpan, int rowSpan)
        {
            // Before Init this yields nothing. After Init, columns are walked outermost, so a 2x2
            // block at (0,0) yields (0,0), (0,1), (1,0), (1,1).
            if (_cellSetData != null)
            {
                for (int iColumn = column; iColumn < (column + columnSpan); iColumn++)
                {
                    for (int iRow = row; iRow < (row + rowSpan); iRow++)
                    {
                        yield return _cellSetData[iColumn, iRow];
                    }
                }
            }
        }

        #endregion
        public void Init(CellSetData cellSetData)
        {
            ColumnCount = cellSetData.Axes[0].Positions.Count;
            RowCount = cellSetData.Axes[1].Positions.Count;
            _cellSetData = new CellRange[ColumnCount, RowCount];
            for (int iColumn = 0; iColumn < ColumnCount; iColumn++)
            {
                for (int iRow = 0; iRow < RowCount; iRow++)
                {
                    _cellSetData[iColumn, iRow] = CreateCellRange(iColumn, iRow, cellSetData.GetCellDescription(iColumn, iRow));
                }
            }
        }
    }
}
