/*
 * Request body carrying an MDX query and a connection, bound from the JSON keys mdxQuery and
 * connection.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class ActiveFildersRequestModel
    {
        [JsonProperty("mdxQuery")]
        public string MdxQuery { get; set; }

        [JsonProperty("connection")]
        public string Connection { get; set; }
    }
}
