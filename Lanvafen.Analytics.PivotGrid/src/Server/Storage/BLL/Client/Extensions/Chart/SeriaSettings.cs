/*
 * JSON settings for a chart series: legend, inner and outer label formats, tooltip data under both
 * "tooltip" and "tooltips", and whether argument labels are shown.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart
{
    public class SeriaLabels
    {
        [JsonProperty("inner")]
        public SeriaInnerLabel Inner { get; set; }

        /// <summary>
        /// The property is named SeriaOuterLabel but serializes under the key "outer", the same
        /// pattern as the inner label.
        /// </summary>
        [JsonProperty("outer")]
        public SeriaOuterLabel SeriaOuterLabel { get; set; }
    }

    public class SeriaInnerLabel
    {
        [JsonProperty("format")]
        public string Format { get; set; }
    }

    public class SeriaOuterLabel
    {
        [JsonProperty("format")]
        public string Format { get; set; }
    }

    public class SeriaSettings
    {
        [JsonProperty("legend")]
        public Legend Legend { get; set; }

        [JsonProperty("labels")]
        public SeriaLabels Labels { get; set; }

        [JsonProperty("tooltip")]
        public Tooltip Tooltip { get; set; }

        [JsonProperty("tooltips")]
        public PieChart.Tooltips Tooltips { get; set; }

        [JsonProperty("showArgumentLabels")]
        public bool ShowArgumentLabels { get; set; }
    }
}
