/*
 * A measure as an item of a layout area, written to JSON with the fixed type "measure" so that
 * LayoutMetadataConverter rebuilds it as a Measure, with its caption, unique name and expression.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    public class Measure : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            get { return "measure"; }
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }
    }
}
