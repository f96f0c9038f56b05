/*
 * Sparkline display options stored as JSON. The type enum has no converter attribute, so its JSON
 * form follows the serializer's default enum handling.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.Utility;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions
{
    public class SparkLineOptions
    {
        [JsonProperty("showMinMax")]
        public bool ShowMinMax { get; set; }

        [JsonProperty("enableTooltip")]
        public bool EnableTooltip { get; set; }

        [JsonProperty("type")]
        public SparkLineTypes SparkLineType { get; set; }
    }
}
