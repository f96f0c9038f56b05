// Stand-in for ADOMD.NET's Set: the hierarchies that an axis's tuples run over.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Set
    {
        internal Set(HierarchyCollection hierarchies)
        {
            Hierarchies = hierarchies;
        }

        public HierarchyCollection Hierarchies { get; private set; }
    }
}
