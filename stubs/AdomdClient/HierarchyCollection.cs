// Stand-in for ADOMD.NET's HierarchyCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// There is no lookup by name here, unlike ADOMD.NET's Hierarchies["name"].
    /// </summary>
    public sealed class HierarchyCollection : ReadOnlyCollection<Hierarchy>
    {
        internal HierarchyCollection(IList<Hierarchy> hierarchies)
            : base(hierarchies)
        {
        }
    }
}
