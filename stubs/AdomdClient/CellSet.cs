// Stand-in for ADOMD.NET's CellSet: the answer of the stand-in OLAP server to a SELECT.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class CellSet
    {
        internal CellSet(string cubeName, AxisCollection axes, Axis filterAxis, CellCollection cells)
        {
            OlapInfo = new OlapInfo(cubeName);
            Axes = axes;
            FilterAxis = filterAxis;
            Cells = cells;
        }

        public OlapInfo OlapInfo { get; private set; }

        public AxisCollection Axes { get; private set; }

        /// <summary>The slicer: the WHERE tuples, with the default member of each hierarchy on no axis.</summary>
        public Axis FilterAxis { get; private set; }

        /// <summary>By ordinal: the position on axis 0 varies fastest.</summary>
        public CellCollection Cells { get; private set; }
    }
}
