// Stand-in for ADOMD.NET's CellProperty: a cell property that the query's CELL PROPERTIES asked for.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class CellProperty
    {
        internal CellProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
