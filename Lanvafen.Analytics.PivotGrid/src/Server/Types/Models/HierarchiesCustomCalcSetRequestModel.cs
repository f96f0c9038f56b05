/*
 * Request body carrying a connection, a cube name and a named expression, all bound from
 * camel-case JSON keys.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using Lanvafen.Olap.Core.Metadata;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class HierarchiesCustomCalcSetRequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }

        /// <summary>
        /// The JSON key is name rather than expressionName, so clients must send name.
        /// </summary>
        [JsonProperty("name")]
        public string ExpressionName { get; set; }
    }
}
