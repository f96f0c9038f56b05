/*
 * Event arguments carrying the pivot grid cell control an event concerns, fixed at construction.
 */
using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
	public class PivotEditorGridCellEventArgs : EventArgs
	{
		public readonly PivotGridCellRangeControl CellControl;

		public PivotEditorGridCellEventArgs(PivotGridCellRangeControl cellControl)
		{
			CellControl = cellControl;
		}
	}
}
