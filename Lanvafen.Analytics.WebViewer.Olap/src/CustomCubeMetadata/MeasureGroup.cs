using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A measure group with the names of its dimensions, KPIs and measures.
    /// </summary>
    public class MeasureGroup
    {
        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("dimensions")]
        public List<string> Dimensions { get; set; }

        [JsonProperty("kpis")]
        public List<string> Kpis { get; set; }

        [JsonProperty("measures")]
        public List<string> Measures { get; set; }
    }
}
