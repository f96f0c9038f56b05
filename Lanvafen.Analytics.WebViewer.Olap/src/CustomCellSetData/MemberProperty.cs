using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// A property of a member, its value as text.
    /// </summary>
    public class MemberProperty
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
