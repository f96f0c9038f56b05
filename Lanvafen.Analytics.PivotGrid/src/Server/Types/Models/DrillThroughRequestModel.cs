/*
 * Request body carrying a query and a connection, bound from the JSON keys query and connection.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class DrillThroughRequestModel
    {
        [JsonProperty("query")]
        public string Query { get; set; }

        [JsonProperty("connection")]
        public string Connection { get; set; }
    }
}
