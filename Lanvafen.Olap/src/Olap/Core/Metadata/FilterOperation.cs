using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// Compares the value of the member property PropertyName, as text, with Value (and Value2 for
    /// the between kinds).
    /// </summary>
    public class FilterOperation : FilterOperationBase
    {
        public string PropertyName { get; set; }

        public LabelFilterTypes Condition { get; set; }

        public string Value { get; set; }

        public string Value2 { get; set; }
    }
}
