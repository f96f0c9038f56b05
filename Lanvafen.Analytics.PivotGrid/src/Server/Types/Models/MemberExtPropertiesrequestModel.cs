/*
 * Request body naming a member by unique name within a cube on a connection, along with calculated
 * members, calculated named sets and the unique names of custom member properties.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class MemberExtPropertiesrequestModel
    {
        [JsonProperty("connection")]
        public string Connection { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("calculatedMembers")]
        public List<CalculatedMemberDescription> CalculatedMembers { get; set; }

        /// <summary>
        /// Named sets reuse the CalculatedMemberDescription type that calculated members use.
        /// </summary>
        [JsonProperty("calculatedNamedSets")]
        public List<CalculatedMemberDescription> CalculatedNamedSets { get; set; }

        [JsonProperty("customMemberPropsUniqueNames")]
        public List<string> CustomMemberPropsUniqueNames { get; set; }
    }
}
