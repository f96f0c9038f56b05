/*
 * Pairs a hierarchy caption with a member caption; the controller maps each one onto the core
 * library's TupleDescription of the same name.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class TupleDescription
    {
        [JsonProperty("hierarchyCaption")]
        public string HierarchyCaption { get; set; }

        [JsonProperty("memberCaption")]
        public string MemberCaption { get; set; }
    }
}
