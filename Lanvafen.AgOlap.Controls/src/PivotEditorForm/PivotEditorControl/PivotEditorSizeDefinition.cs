namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// The size settings of the pivot editor's grid, which the editor hands to its grid controller.
    /// </summary>
    public class PivotEditorSizeDefinition
    {
    }
}
