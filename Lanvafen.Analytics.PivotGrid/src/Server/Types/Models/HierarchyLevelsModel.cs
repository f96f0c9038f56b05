/*
 * Request body locating one hierarchy by its unique name within a named cube on a given
 * connection, using camel-case JSON keys.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Cors;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class HierarchyLevelsModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName { get; set; }
    }
}
