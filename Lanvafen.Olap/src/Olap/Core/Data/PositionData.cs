using System.Collections.Generic;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A position of an axis: one member per hierarchy of the axis.
    /// </summary>
    public class PositionData
    {
        public PositionData()
        {
            Members = new List<PositionMemberData>();
        }

        public List<PositionMemberData> Members { get; private set; }
    }
}
