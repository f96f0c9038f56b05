/*
 * Query-building switches stored as JSON: hiding empty rows and columns, subset size, visual
 * totals, and how calculated and All members are included.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Settings
{
    public class QueryDesignerSetting
    {
        [JsonProperty("hideEmptyColumns")]
        public bool HideEmptyColumns { get; set; }

        [JsonProperty("hideEmptyRows")]
        public bool HideEmptyRows { get; set; }

        /// <summary>
        /// SubsetCount is an Int32, unlike the short sizes used by the chart options.
        /// </summary>
        [JsonProperty("subsetCount")]
        public int SubsetCount { get; set; }
     
        [JsonProperty("useVisualTotals")]
        public bool UseVisualTotals { get; set; }

        [JsonProperty("generateCustomCalculated")]
        public bool GenerateCustomCalculated { get; set; }

        [JsonProperty("includeAllMembers")]
        public bool IncludeAllMembers { get; set; }

        [JsonProperty("includeCustomCalculationsInDrillDown")]
        public bool IncludeCustomCalculationsInDrillDown { get; set; }

    }
}
