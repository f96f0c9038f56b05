/*
 * Holds one KPI as a node of the metadata tree. It is not a BaseItemMetadata, so it writes no
 * "type" field and cannot be placed in a layout area.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A KPI node of the metadata tree; its indicators are the layout items.
    /// </summary>
    public class KpiInfo
    {
        public KpiInfo()
        {
            // Starts empty rather than null, so indicators can be added at once and none serialize
            // as an empty array.
            Indicators = new List<KpiItem>();
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }

        [JsonProperty("indicators")]
        public List<KpiItem> Indicators { get; set; }
    }
}
