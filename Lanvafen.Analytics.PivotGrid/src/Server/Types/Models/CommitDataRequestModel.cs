/*
 * Request body pairing a connection with a context id, read from the JSON keys connection and
 * contextId.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class CommitDataRequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("contextId")]
        public string ContextId { get; set; }
    }
}
