/*
 * Holds the header definition lists for the row area and the column area as two settable
 * properties.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    using System.Collections.Generic;

    using PivotTable;

    public class PivotEditorControlHeaderDefinitions
    {
        public List<HeaderDefinition> RowAreaDefinition { get; set; }
        public List<HeaderDefinition> ColumnAreaDefinition { get; set; }
    } 
}
