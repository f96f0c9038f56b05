/*
 * Holds one named set, which serves both as a node of the metadata tree and as an item that can be
 * placed in a layout area.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A named set of the cube; Dimensions lists the unique names of the dimensions it spans.
    /// </summary>
    public class SetInfo : BaseItemMetadata
    {
        public SetInfo()
        {
            // Starts empty rather than null, so dimension names can be added directly.
            Dimensions = new List<string>();
        }

        [JsonProperty("type")]
        public override string Type
        {
            // This text must match the name that LayoutMetadataConverter maps back to SetInfo when
            // it reads layout JSON.
            get { return "namedSet"; }
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }

        [JsonProperty("dimensions")]
        public List<string> Dimensions { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }
    }
}
