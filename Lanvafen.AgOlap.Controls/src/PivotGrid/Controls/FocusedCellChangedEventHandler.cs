/*
 * Delegate signature for events that report a change of the focused cell.
 */
namespace Lanvafen.AgOlap.Controls.PivotGrid.Controls
{
    public delegate void FocusedCellChangedEventHandler(object sender, FocusedCellChangedEventArgs e);
}
