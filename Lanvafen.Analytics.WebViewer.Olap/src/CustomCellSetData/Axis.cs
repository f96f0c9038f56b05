using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.Utility;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// An axis of the grid. AnalysisPositions holds the server's members, position by position;
    /// CellSetData.RefreshDataTransferObjects turns them into Positions and Members, which go to
    /// the client.
    /// </summary>
    public class Axis
    {
        [JsonProperty("hierarchies")]
        public List<Hierarchy> Hierarchies { get; set; }

        [JsonProperty("positions")]
        public List<AxisPosition> Positions { get; set; }

        [JsonProperty("members")]
        public Dictionary<int, MemberDataExtended> Members { get; set; }

        [JsonIgnore]
        public List<List<WrapperAnalysisMember>> AnalysisPositions { get; set; }
    }
}
