/*
 * Request body locating a hierarchy by unique name within a cube on a connection, plus a selection
 * tree sent as one string.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ActualizationSelectionTreeRequest
    {
        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName { get; set; }

        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        /// <summary>
        /// Kept as raw text; this type does not parse it.
        /// </summary>
        [JsonProperty("selectionTree")]
        public string SelectionTree { get; set; }
    }
}
