/*
 * Label options for a pie chart, read and written as JSON objects, with one small class for each
 * label part referenced from the pie options' labels.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart.PieChart.LabelsSettings
{
    public class Lines
    {
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }

    public class Truncation
    {
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// TruncateLength and the other short fields here are Int16, so JSON numbers outside -32768
        /// to 32767 cannot be read into them.
        /// </summary>
        [JsonProperty("truncateLength")]
        public short TruncateLength { get; set; }
    }

    public class Percentage
    {
        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("fontSize")]
        public short FontSize { get; set; }

        [JsonProperty("decimalPlaces")]
        public short DecimalPlaces { get; set; }
    }

    public class Value
    {
        /// <summary>
        /// Color is plain text, stored exactly as the client sends it.
        /// </summary>
        [JsonProperty("color")]
        public string Color    { get; set; }

        [JsonProperty("fontSize")]
        public short FontSize { get; set; }
    }

    public class MainLabel
    {
        [JsonProperty("fontSize")]
        public short FontSize { get; set; }
    }

    public class InnerLabel
    {
        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("hideWhenLessThanPercentage")]
        public short HideWhenLessThanPercentage { get; set; }
    }

    public class OuterLabel
    {
        [JsonProperty("format")]
        public string Format { get; set; }

        [JsonProperty("pieDistance")]
        public short PieDistance { get; set; }
    }
}
