using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A calculated named set placed in a layout area; its expression is in the page's list of
    /// calculated named sets, under the same Name.
    /// </summary>
    public class CalculatedNamedSet : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            get { return "calculatedNamedSet"; }
        }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
