using System;
using Lanvafen.Olap.Core.Providers;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// The grid's focus moved: the cell that now has it (null when none has).
    /// </summary>
    public class FocusedCellChangedEventArgs : EventArgs
    {
        public FocusedCellChangedEventArgs(CellInfo cell)
        {
            Cell = cell;
        }

        public CellInfo Cell { get; private set; }
    }
}
