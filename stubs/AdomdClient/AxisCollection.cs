// Stand-in for ADOMD.NET's AxisCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class AxisCollection : ReadOnlyCollection<Axis>
    {
        internal AxisCollection(IList<Axis> axes)
            : base(axes)
        {
        }
    }
}
