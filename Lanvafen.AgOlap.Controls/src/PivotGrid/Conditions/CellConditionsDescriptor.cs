using Lanvafen.Olap.Core.Common;

namespace Lanvafen.AgOlap.Controls.PivotGrid.Conditions
{
    /// <summary>
    /// The conditional formatting of the cells of one member, as the grid's cell-conditions
    /// settings hold it.
    /// </summary>
    public class CellConditionsDescriptor : CellConditionsDescriptorBase
    {
    }
}
