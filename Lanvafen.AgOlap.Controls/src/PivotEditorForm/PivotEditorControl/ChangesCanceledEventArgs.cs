using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// Event data that carries the cells whose pending edits were cancelled.
    /// </summary>
    public class ChangesCanceledEventArgs : EventArgs
    {
        public ChangesCanceledEventArgs(List<CellData> cellData)
        {
            CellData = cellData;
        }

        public List<CellData> CellData { get; private set; }
    }
}
