/*
 * Request body holding only a connection value, under the JSON key connection.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ConnectionCheckingRequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }
    }
}
