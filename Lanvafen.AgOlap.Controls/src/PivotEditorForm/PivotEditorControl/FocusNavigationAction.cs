/*
 * Moves of cell focus: one-step moves, jumps to row or column ends, Home and Next.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    public enum FocusNavigationAction
    {
        Left,
        Up,
        Right,
        Down,
        StartRow,
        EndRow,
        StartColumn,
        EndColumn,
        Home,
        Next
    }
}
