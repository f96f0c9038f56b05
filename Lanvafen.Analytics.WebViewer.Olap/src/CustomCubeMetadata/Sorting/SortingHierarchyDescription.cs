/*
 * Describes how one hierarchy is sorted: the hierarchy's unique name, the property sorted on and
 * the direction, read from and written to JSON under camel-case keys.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting
{
    public class SortingHierarchyDescription
    {
        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName
        {
            get;
            set;
        }

        [JsonProperty("property")]
        public HierarchyProperty Property
        {
            get;
            set;
        }

        [JsonProperty("direction")]
        public SortingDirection Direction
        {
            get;
            set;
        }
    }
}
