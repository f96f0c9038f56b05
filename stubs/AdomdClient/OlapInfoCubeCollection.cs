// Stand-in for ADOMD.NET's OlapInfoCubeCollection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class OlapInfoCubeCollection : ReadOnlyCollection<OlapInfoCube>
    {
        internal OlapInfoCubeCollection(IList<OlapInfoCube> cubes)
            : base(cubes)
        {
        }
    }
}
