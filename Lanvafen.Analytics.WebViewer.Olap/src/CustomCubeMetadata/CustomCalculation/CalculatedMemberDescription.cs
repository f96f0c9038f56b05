using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation
{
    /// <summary>
    /// A calculated member of a page: the MDX expression, its format and non-empty behaviour, and
    /// the colours of its cells (null leaves the colour unset).
    /// </summary>
    public class CalculatedMemberDescription
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }

        [JsonProperty("formatString")]
        public string FormatString { get; set; }

        [JsonProperty("nonEmptyBehaviors")]
        public List<string> NonEmptyBehaviors { get; set; }

        [JsonProperty("backColor")]
        public CustomColor BackColor { get; set; }

        [JsonProperty("foreColor")]
        public CustomColor ForeColor { get; set; }
    }
}
