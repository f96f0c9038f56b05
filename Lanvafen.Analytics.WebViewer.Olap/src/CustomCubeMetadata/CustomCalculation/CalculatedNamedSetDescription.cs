using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation
{
    /// <summary>
    /// A calculated named set of a page: the set's MDX expression under its name.
    /// </summary>
    public class CalculatedNamedSetDescription
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }
    }
}
