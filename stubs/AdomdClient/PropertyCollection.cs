// Stand-in for ADOMD.NET's PropertyCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// Offers lookup by position only; ADOMD.NET's PropertyCollection also finds a property by
    /// name.
    /// </summary>
    public sealed class PropertyCollection : ReadOnlyCollection<Property>
    {
        internal PropertyCollection(IList<Property> properties)
            : base(properties)
        {
        }
    }
}
