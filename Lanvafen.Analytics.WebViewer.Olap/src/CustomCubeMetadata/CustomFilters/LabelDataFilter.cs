using System;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Compares a member's caption, name or unique name (LevelPropertyName) with Text1, and Text2
    /// for the range kinds.
    /// </summary>
    public class LabelDataFilter
    {
        public LabelDataFilter()
        {
        }

        /// <summary>
        /// The filter kinds carry the same names in both enums.
        /// </summary>
        public LabelDataFilter(Label_FilterWrapper wrapper)
        {
            FilterType = (LabelDataFilterType)Enum.Parse(typeof(LabelDataFilterType), wrapper.FilterType.ToString());
            LevelPropertyName = wrapper.LevelPropertyName;
            Text1 = wrapper.Text1;
            Text2 = wrapper.Text2;
        }

        [JsonProperty("filterType")]
        public LabelDataFilterType FilterType { get; set; }

        [JsonProperty("levelPropertyName")]
        public string LevelPropertyName { get; set; }

        [JsonProperty("text1")]
        public string Text1 { get; set; }

        [JsonProperty("text2")]
        public string Text2 { get; set; }

        /// <summary>
        /// The same readable text as the smart filter's LabelFilter gives.
        /// </summary>
        public string Parse()
        {
            return new LabelFilter { FilterType = FilterType, LevelPropertyName = LevelPropertyName, Text1 = Text1, Text2 = Text2 }.Parse();
        }
    }
}
