// Stand-in for ADOMD.NET's CubeInfo: the cube that a cell set of the stand-in OLAP server was read from.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class CubeInfo
    {
        internal CubeInfo(string cubeName)
        {
            Cubes = new OlapInfoCubeCollection(new[] { new OlapInfoCube(cubeName) });
        }

        public OlapInfoCubeCollection Cubes { get; private set; }
    }
}
