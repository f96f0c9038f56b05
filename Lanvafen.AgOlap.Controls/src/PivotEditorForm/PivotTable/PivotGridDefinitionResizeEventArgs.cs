/*
 * Event data carrying the splitter of a pivot grid definition resize.
 */
using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class PivotGridDefinitionResizeEventArgs : EventArgs
    {
        public readonly PivotGridSplitter Splitter;

        public PivotGridDefinitionResizeEventArgs(PivotGridSplitter splitter)
        {
            Splitter = splitter;
        }
    }
}
