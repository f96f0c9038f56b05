using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// The metadata of one cube: its tree and its measure groups.
    /// </summary>
    public class CubeMetadata
    {
        [JsonProperty("treeMetadata")]
        public TreeMetadata TreeMetadata { get; set; }

        [JsonProperty("measureGroups")]
        public List<MeasureGroup> MeasureGroups { get; set; }
    }
}
