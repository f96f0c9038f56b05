/*
 * Groups a page's extension options: chart options, vector map options and an ExtensionType value.
 * Nothing here links ExtensionType to which settings object is filled.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.VectorMap;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions
{
    public class ExtensionSettings
    {
        /// <summary>
        /// The JSON key is "chartOptions" although the property is named ChartSettings, so a rename
        /// must keep this attribute.
        /// </summary>
        [JsonProperty("chartOptions")]
        public ChartSettings ChartSettings { get; set; }

        [JsonProperty("extensionType")]
        public ExtensionType ExtensionType { get; set; }

        [JsonProperty("vectorMapSettings")]
        public VectorMapSettings VectorMapSettings { get; set; }
    }
}
