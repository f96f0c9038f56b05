/*
 * Serializable pivot layout: the items placed in the filter, row, column and data areas,
 * calculated members and named sets, query designer settings, an axis-rotation flag and the cube
 * name. Each of the four area lists is read and written through LayoutMetadataConverter instead of
 * Json.NET's default handling.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Settings;
using Lanvafen.Analytics.PivotGrid.Server.Utility;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomCalculation;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class StateModel
    {
        /// <summary>
        /// Items are typed as the base BaseItemMetadata; which concrete items appear is decided
        /// inside the converter.
        /// </summary>
        [JsonProperty("filters")]
        [JsonConverter(typeof(LayoutMetadataConverter))]
        public List<BaseItemMetadata> Filters { get; set; }

        [JsonProperty("rows")]
        [JsonConverter(typeof(LayoutMetadataConverter))]
        public List<BaseItemMetadata> Rows { get; set; }

        [JsonProperty("columns")]
        [JsonConverter(typeof(LayoutMetadataConverter))]
        public List<BaseItemMetadata> Columns { get; set; }

        [JsonProperty("data")]
        [JsonConverter(typeof(LayoutMetadataConverter))]
        public List<BaseItemMetadata> Data { get; set; }

        [JsonProperty("calculatedMembers")]
        public List<CalculatedMemberDescription> CalculatedMembers { get; set; }

        [JsonProperty("calculatedNamedSets")]
        public List<CalculatedMemberDescription> CalculatedNamedSets { get; set; }

        [JsonProperty("queryDesignerSetting")]
        public QueryDesignerSetting QueryDesignerSetting { get; set; }

        /// <summary>
        /// False when the JSON omits it.
        /// </summary>
        [JsonProperty("rotateAxes")]
        public bool RotateAxes { get; set; }

        [JsonProperty("cubeName")]
        public string CubeName { get; set; }
    }
}
