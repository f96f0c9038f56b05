// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a named set of a cube, read as MDX where a query
// names it.
namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleNamedSet
    {
        public SampleNamedSet(string name, string expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; private set; }

        public string Expression { get; private set; }
    }
}
