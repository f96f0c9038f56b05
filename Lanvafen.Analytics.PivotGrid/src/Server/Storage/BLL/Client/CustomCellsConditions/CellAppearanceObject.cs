/*
 * Holds the JSON shape of one conditional cell rule: a condition type with two float values, plus
 * an appearance made of colour strings, an image CSS class, display flags and sparkline options.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.CustomCellsConditions
{
    public class CellAppearanceObject
    {
        [JsonProperty("cssClassImage")]
        public string CssClassImage { get; set; }

        [JsonProperty("backColor")]
        public string BackColor { get; set; }

        [JsonProperty("foreColor")]
        public string ForeColor { get; set; }

        [JsonProperty("options")]
        public CellAppearanceOptions Options { get; set; }

        [JsonProperty("sparklines")]
        public SparkLineOptions Sparklines { get; set; }
    }

    public class CellAppearanceOptions
    {
        /// <summary>
        /// All four flags are plain bools, so any key missing from the incoming JSON is read as
        /// false.
        /// </summary>
        [JsonProperty("showValue")]
        public bool ShowValue { get; set; }

        [JsonProperty("useBackColor")]
        public bool UseBackColor { get; set; }

        [JsonProperty("useForeColor")]
        public bool UseForeColor { get; set; }

        [JsonProperty("useImage")]
        public bool UseImage { get; set; }
    }

    public class CellCondition
    {
        [JsonProperty("conditionType")]
        public CellConditionType ConditionType { get; set; }

        /// <summary>
        /// Value1 and Value2 are floats, so a JSON number is stored at float precision. Nothing in
        /// these classes decides which of them ConditionType uses.
        /// </summary>
        [JsonProperty("value1")]
        public float Value1 { get; set; }

        [JsonProperty("value2")]
        public float Value2 { get; set; }
        
        [JsonProperty("appearance")]
        public CellAppearanceObject Appearance { get; set; }
    }
}
