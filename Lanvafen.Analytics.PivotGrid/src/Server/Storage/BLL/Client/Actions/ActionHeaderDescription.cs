/*
 * JSON shape of a member action stored with a report: the header the action targets and the action
 * type, written as a camel-case string.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting;
using Lanvafen.Analytics.WebViewer.Olap.Utility;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions
{
    public class ActionHeaderDescription
    {
        [JsonProperty("header")]
        public HeaderMemberInfo Header { get; set; }

        [JsonProperty("actionType")]
        [JsonConverter(typeof(CamelCaseStringEnumConverter))]
        public MemberActionType ActionType { get; set; }
    }
}
