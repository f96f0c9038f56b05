/*
 * Abstract base for member panel definitions; subclasses supply the cell range provider, cell
 * generator and table definition.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    using garsaNex.UI.Panels.TablePanel;

    public abstract class PivotGridMemberPanelDefinition : IPivotGridPanelDescription
    {
        #region Implementation of IPivotGridPanelDescription

        public abstract ICellRangeProvider CellRangeProvider { get; }

        public abstract CellGenerator CellGenerator { get; }

        #endregion

        public abstract TableDefinitionView TableDefinition { get; }
    }
}
