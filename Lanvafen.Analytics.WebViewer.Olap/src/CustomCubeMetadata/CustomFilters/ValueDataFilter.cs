using System;
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Compares the measure MeasureUniqueName with Num1, and Num2 for the range kinds.
    /// </summary>
    public class ValueDataFilter
    {
        public ValueDataFilter()
        {
        }

        /// <summary>
        /// The filter kinds carry the same names in both enums.
        /// </summary>
        public ValueDataFilter(Value_FilterWrapper wrapper)
        {
            FilterType = (ValueDataFilterType)Enum.Parse(typeof(ValueDataFilterType), wrapper.FilterType.ToString());
            MeasureUniqueName = wrapper.MeasureUniqueName;
            Num1 = wrapper.Num1;
            Num2 = wrapper.Num2;
        }

        [JsonProperty("filterType")]
        public ValueDataFilterType FilterType { get; set; }

        [JsonProperty("measureUniqueName")]
        public string MeasureUniqueName { get; set; }

        [JsonProperty("num1")]
        public double Num1 { get; set; }

        [JsonProperty("num2")]
        public double Num2 { get; set; }

        /// <summary>
        /// The same readable text as the smart filter's ValueFilter gives.
        /// </summary>
        public string Parse()
        {
            return new ValueFilter { FilterType = FilterType, MeasureUniqueName = MeasureUniqueName, Num1 = Num1, Num2 = Num2 }.Parse();
        }
    }
}
