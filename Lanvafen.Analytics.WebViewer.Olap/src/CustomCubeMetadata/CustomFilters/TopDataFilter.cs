using System;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// The first or last Count members (or percent, or sum) by the measure MeasureUniqueName.
    /// </summary>
    public class TopDataFilter
    {
        public TopDataFilter()
        {
        }

        /// <summary>
        /// The filter kinds and targets carry the same names in both enums.
        /// </summary>
        public TopDataFilter(Top_FilterWrapper wrapper)
        {
            FilterType = (TopDataFilterType)Enum.Parse(typeof(TopDataFilterType), wrapper.FilterType.ToString());
            FilterTarget = (TopDataFilterTargetType)Enum.Parse(typeof(TopDataFilterTargetType), wrapper.FilterTarget.ToString());
            Count = wrapper.Count;
            MeasureUniqueName = wrapper.MeasureUniqueName;
        }

        [JsonProperty("filterType")]
        public TopDataFilterType FilterType { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("filterTarget")]
        public TopDataFilterTargetType FilterTarget { get; set; }

        [JsonProperty("measureUniqueName")]
        public string MeasureUniqueName { get; set; }

        /// <summary>
        /// The same readable text as the smart filter's TopFilter gives.
        /// </summary>
        public string Parse()
        {
            return new TopFilter { FilterType = FilterType, Count = Count, FilterTarget = FilterTarget, MeasureUniqueName = MeasureUniqueName }.Parse();
        }
    }
}
