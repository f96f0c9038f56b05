using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A calculated member placed in a layout area; its expression is in the page's list of
    /// calculated members, under the same Name.
    /// </summary>
    public class CalculatedMember : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            get { return "calculatedMember"; }
        }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }
    }
}
