using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// A condition on a cell's value (Value2 is the upper bound of the between kinds) and the
    /// appearance that a cell meeting it takes.
    /// </summary>
    public class CellConditionBase
    {
        public CellConditionType ConditionType { get; set; }

        public double Value1 { get; set; }

        public double Value2 { get; set; }

        public CellDataAppearance Appearance { get; set; }
    }
}
