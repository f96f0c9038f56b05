// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a named set of a cube, read as MDX where a query
// names it.
namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class SampleNamedSet
    {
        public SampleNamedSet(string expression)
        {
            Expression = expression;
        }

        public string Expression { get; private set; }
    }
}
