// Stand-in for ADOMD.NET's CubeDef: a cube of the database that the connection opened.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class CubeDef
    {
        internal CubeDef(SampleCube cube)
        {
            Caption = cube.Caption;
        }

        public string Caption { get; private set; }
    }
}
