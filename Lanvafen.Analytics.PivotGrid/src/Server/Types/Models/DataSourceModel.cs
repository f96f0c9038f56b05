/*
 * Request body pairing a connection with a query string, from the JSON keys connection and query.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class DataSourceModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("query")]
        public string Query { get; set; }
    }
}
