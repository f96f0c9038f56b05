/*
 * Holds an initial query alongside a current query, serialized as initialQuery and query.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class QuerySetModel
    {
        [JsonProperty("initialQuery")]
        public string InitialQuery { get; set; }
        [JsonProperty("query")]
        public string Query { get; set; }

        /// <summary>
        /// Gives Json.NET a parameterless constructor to use, leaving both properties null until
        /// they are set.
        /// </summary>
        public QuerySetModel()
        {

        }

        public QuerySetModel(string initialQuery, string query)
        {
            this.InitialQuery = initialQuery;
            this.Query = query;
        }
    }    
}
