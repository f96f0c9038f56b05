// Stand-in for ADOMD.NET's CellPropertyCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    /// <summary>
    /// There is no lookup by property name here, unlike ADOMD.NET's
    /// CellProperties["FORMAT_STRING"].
    /// </summary>
    public sealed class CellPropertyCollection : ReadOnlyCollection<CellProperty>
    {
        internal CellPropertyCollection(IList<CellProperty> properties)
            : base(properties)
        {
        }
    }
}
