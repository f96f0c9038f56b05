using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update
{
    /// <summary>
    /// Event data that carries the valid cell changes that go on to the update source.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(List<CellChange> changes)
        {
            Changes = changes;
        }

        public List<CellChange> Changes { get; private set; }
    }
}
