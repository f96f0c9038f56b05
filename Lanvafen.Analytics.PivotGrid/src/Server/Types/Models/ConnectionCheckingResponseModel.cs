/*
 * Response body with an integer status and a message; the message is written under the JSON key
 * exception, not under the property name.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ConnectionCheckingResponseModel
    {
        [JsonProperty("status")]
        public int Status { get; set; }

        [JsonProperty("exception")]
        public string MessageException { get; set; }
    }
}
