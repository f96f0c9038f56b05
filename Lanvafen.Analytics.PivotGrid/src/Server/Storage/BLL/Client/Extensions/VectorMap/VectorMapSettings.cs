/*
 * JSON model for where vector map data is taken from. VectorMapSettings wraps DataSettings, whose
 * Col is an int while Row is a string.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.VectorMap
{
    public class DataSettings
    {
        [JsonProperty("col")]
        public int Col { get; set; }

        [JsonProperty("row")]
        public string Row { get; set; }
    }

    public class VectorMapSettings
    {
        [JsonProperty("dataSettings")]
        public DataSettings DataSettings { get; set; }
    }
}
