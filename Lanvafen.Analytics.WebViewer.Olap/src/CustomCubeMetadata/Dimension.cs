/*
 * Holds one cube dimension as a node of the metadata tree, written to JSON. TreeMetadata adds the
 * dimensions after the measures, KPIs and named sets.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A dimension node of the metadata tree; Hierarchies holds its hierarchies and display
    /// folders (MetadataFolder).
    /// </summary>
    public class Dimension
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }

        [JsonProperty("dimensionType")]
        public DimensionInfoTypeEnum DimensionType { get; set; }

        /// <summary>
        /// Typed as object so hierarchies and folders can share one list. Json.NET writes each
        /// entry by its runtime type.
        /// </summary>
        [JsonProperty("hierarchies")]
        public List<object> Hierarchies { get; set; }
    }
}
