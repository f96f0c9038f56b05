/*
 * A cube hierarchy as the client receives it in JSON, with its levels and its filters; its fixed
 * Type marks it among the layout items so it is read back as a Hierarchy.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A hierarchy as a node of the metadata tree and as an item of a layout area.
    /// </summary>
    public class Hierarchy : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            // Must equal the name that LayoutMetadataConverter maps back to this class.
            get { return "hierarchy"; }
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// CellSetData.RefreshAxis copies this into HierarchyUniqueName for the member at the same
        /// index of each position, so an axis's Hierarchies must follow the order of the members
        /// within its positions.
        /// </summary>
        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }

        [JsonProperty("hierarchyType")]
        public HierarchyType HierarchyType { get; set; }

        [JsonProperty("dimensionType")]
        public DimensionInfoTypeEnum DimensionType { get; set; }

        [JsonProperty("defaultMember")]
        public string DefaultMember { get; set; }

        [JsonProperty("levels")]
        public List<Level> Levels { get; set; }

        [JsonProperty("filter")]
        public CompositeFilter Filter { get; set; }
    }
}
