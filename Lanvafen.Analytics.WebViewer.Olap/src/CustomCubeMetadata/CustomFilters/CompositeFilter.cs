using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Every filter of a hierarchy or level of a layout: its data filter, its member choice and
    /// its smart filter, each with its own IsUsed.
    /// </summary>
    public class CompositeFilter
    {
        [JsonProperty("customFilter")]
        public DataFilter CustomFilter { get; set; }

        [JsonProperty("membersFilter")]
        public MembersFilter MembersFilter { get; set; }

        [JsonProperty("smartCustomFilter")]
        public SmartDataFilter SmartCustomFilter { get; set; }
    }
}
