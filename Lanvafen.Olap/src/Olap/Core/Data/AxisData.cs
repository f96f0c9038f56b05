using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// An axis of a cell set: its positions, the members they refer to (by key), and its
    /// hierarchies.
    /// </summary>
    public class AxisData
    {
        public AxisData()
        {
            Members = new Dictionary<int, MemberData>();
            Positions = new List<PositionData>();
            Hierarchies = new List<HierarchyDescription>();
        }

        public int AxisNum { get; set; }

        public string Name { get; set; }

        public Dictionary<int, MemberData> Members { get; private set; }

        public List<PositionData> Positions { get; private set; }

        public List<HierarchyDescription> Hierarchies { get; private set; }
    }
}
