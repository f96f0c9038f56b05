/*
 * Holds the range and generation number stamped onto each generated cell.
 */
using garsaNex.UI.Panels.TablePanel;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotTable
{
    public class CellGeneratorData
    {
        public int Generation { get; set; }
        public CellRange CellRange { get; set; }
    }
}
