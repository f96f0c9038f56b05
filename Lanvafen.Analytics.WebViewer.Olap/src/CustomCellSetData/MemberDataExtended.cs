using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// A member as the client sees it: on an axis of the grid, in the member choice (with Parents,
    /// root first) or in the member's details.
    /// </summary>
    public class MemberDataExtended
    {
        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName { get; set; }

        [JsonProperty("levelName")]
        public string LevelName { get; set; }

        [JsonProperty("levelDepth")]
        public int LevelDepth { get; set; }

        [JsonProperty("childCount")]
        public long ChildCount { get; set; }

        [JsonProperty("parentUniqueName")]
        public string ParentUniqueName { get; set; }

        [JsonProperty("parents")]
        public List<MemberDataExtended> Parents { get; set; }

        [JsonProperty("memberProperties")]
        public List<MemberProperty> MemberProperties { get; set; }
    }
}
