using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A level as a node of the metadata tree and as an item of a layout area; ParentHirerachyId
    /// holds the unique name of its hierarchy.
    /// </summary>
    public class Level : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            get { return "level"; }
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }

        [JsonProperty("levelNumber")]
        public int LevelNumber { get; set; }

        [JsonProperty("memberCount")]
        public long MemberCount { get; set; }

        [JsonProperty("parentHirerachyId")]
        public string ParentHirerachyId { get; set; }

        [JsonProperty("dimensionType")]
        public DimensionInfoTypeEnum DimensionType { get; set; }

        [JsonProperty("filter")]
        public CompositeFilter Filter { get; set; }
    }
}
