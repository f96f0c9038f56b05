/*
 * JSON model of sorting settings. SortingDescription turns sorting on or off and picks a mode, and
 * it carries one settings object for sorting by measure and another for sorting by property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting
{
    public class MemberDescription
    {
        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }
    }

    public class SortingByMeasureModel
    {
        /// <summary>
        /// Lists the members sorted by the chosen measure, each with a unique name and a caption.
        /// </summary>
        [JsonProperty("members")]
        public List<MemberDescription> Members { get; set; }

        [JsonProperty("measureUniqueName")]
        public string MeasureUniqueName { get; set; }

        [JsonProperty("direction")]
        public SortingDirection Direction { get; set; }
    }

    public class SortingByPropertyModel
    {
        [JsonProperty("items")]
        public List<SortingHierarchyDescription> Items { get; set; }
    }

    public class SortingDescription
    {
        [JsonProperty("isUsed")]
        public bool IsUsed { get; set; }

        /// <summary>
        /// Mode and Direction have no converter attribute, so they follow the serializer's default
        /// enum form, unlike the camel-case string enums in the action classes.
        /// </summary>
        [JsonProperty("mode")]
        public SortingMode Mode { get; set; }

        /// <summary>
        /// Settings for sorting mode - ByMeasure
        /// </summary>
        [JsonProperty("sortingByMeasure")]
        public SortingByMeasureModel SortingByMeasure { get; set; }

        /// <summary>
        /// Settings for sorting mode - ByProperty
        /// </summary>
        [JsonProperty("sortingByProperty")]
        public SortingByPropertyModel SortingByProperty { get; set; }
    }
}
