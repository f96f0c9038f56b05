// Stand-in for ADOMD.NET's PositionCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class PositionCollection : ReadOnlyCollection<Position>
    {
        internal PositionCollection(IList<Position> positions)
            : base(positions)
        {
        }
    }
}
