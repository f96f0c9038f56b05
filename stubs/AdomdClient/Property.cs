// Stand-in for ADOMD.NET's Property: a named value.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Property
    {
        internal Property(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
