// Stand-in for ADOMD.NET's Axis: an axis of a cell set of the stand-in OLAP server.
namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class Axis
    {
        internal Axis(string name, HierarchyCollection hierarchies, PositionCollection positions)
        {
            Name = name;
            Set = new Set(hierarchies);
            Positions = positions;
        }

        /// <summary>Axis0, Axis1… or SlicerAxis.</summary>
        public string Name { get; private set; }

        public Set Set { get; private set; }

        public PositionCollection Positions { get; private set; }
    }
}
