using System;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    /// <summary>
    /// A cell of the grid that the user gave a new value: the cell with its new and old texts.
    /// </summary>
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(CellChange change)
        {
            Change = change;
        }

        public CellChange Change { get; private set; }
    }
}
