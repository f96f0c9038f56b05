using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// Compares the measure MeasureUniqueName with Num1 (and Num2 for the between kinds).
    /// </summary>
    public class Value_FilterWrapper : LogicalOperationItem
    {
        public ValueFilterTypes FilterType { get; set; }

        public double Num1 { get; set; }

        public double Num2 { get; set; }

        public string MeasureUniqueName { get; set; }
    }
}
