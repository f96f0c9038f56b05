// Stand-in for ADOMD.NET's OlapInfoCube: a cube named in a cell set's OlapInfo.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class OlapInfoCube
    {
        internal OlapInfoCube(string cubeName)
        {
            CubeName = cubeName;
        }

        public string CubeName { get; private set; }
    }
}
