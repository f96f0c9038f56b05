// Stand-in for ADOMD.NET's OlapInfo: what a cell set of the stand-in OLAP server tells of its cube.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class OlapInfo
    {
        internal OlapInfo(string cubeName)
        {
            CubeInfo = new CubeInfo(cubeName);
        }

        public CubeInfo CubeInfo { get; private set; }
    }
}
