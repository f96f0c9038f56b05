using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// The data filter of a hierarchy or level: the settings of all three kinds are kept, and
    /// CurrentDataFilter names the one in use.
    /// </summary>
    public class DataFilter
    {
        [JsonProperty("isUsed")]
        public bool IsUsed { get; set; }

        [JsonProperty("currentDataFilter")]
        public DataFilterType CurrentDataFilter { get; set; }

        [JsonProperty("labelFilter")]
        public LabelDataFilter LabelFilter { get; set; }

        [JsonProperty("valueFilter")]
        public ValueDataFilter ValueFilter { get; set; }

        [JsonProperty("topFilter")]
        public TopDataFilter TopFilter { get; set; }
    }
}
