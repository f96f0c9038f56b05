/*
 * JSON shapes describing a header member: its unique name, hierarchy, chain of ancestors and axis,
 * plus the same identity data for neighbouring members.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.Utility;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions
{
    public class HeaderMemberInfo
    {
        /// <summary>
        /// Neighbour entries carry no axis of their own.
        /// </summary>
        [JsonProperty("neighbors")]
        public List<NeigborsMemberData> Neighbors { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName { get; set; }

        [JsonProperty("ancestors")]
        public List<string> Ancestors { get; set; }

        /// <summary>
        /// The axis is written as a camel-case string instead of a number.
        /// </summary>
        [JsonProperty("axisType")]
        [JsonConverter(typeof(CamelCaseStringEnumConverter))]
        public AxisType AxisType { get; set; }
    }

    public class NeigborsMemberData
    {
        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName { get; set; }

        [JsonProperty("ancestors")]
        public List<string> Ancestors { get; set; }
    }

}
