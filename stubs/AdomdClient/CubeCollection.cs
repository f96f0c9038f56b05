// Stand-in for ADOMD.NET's CubeCollection: the cubes of the database that the connection opened.
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class CubeCollection : ReadOnlyCollection<CubeDef>
    {
        internal CubeCollection(SampleDatabase database)
            : base(database.Cubes.Select(c => new CubeDef(c)).ToList())
        {
        }
    }
}
