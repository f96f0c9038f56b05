using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// A position (row or column) of an axis: one entry per hierarchy of the axis, each the key of
    /// its member in the axis's Members.
    /// </summary>
    public class AxisPosition
    {
        public AxisPosition()
        {
            Positions = new List<PositionMemberData>();
        }

        [JsonProperty("positions")]
        public List<PositionMemberData> Positions { get; set; }
    }
}
