using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// One indicator of a KPI (value, goal, status or trend); ParentName is the KPI's name and
    /// ValueGraphic the graphic of a status or trend.
    /// </summary>
    public class KpiItem : BaseItemMetadata
    {
        [JsonProperty("type")]
        public override string Type
        {
            get { return "kpiItem"; }
        }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("parentName")]
        public string ParentName { get; set; }

        [JsonProperty("kpiType")]
        public KpiType KpiType { get; set; }

        [JsonProperty("valueGraphic")]
        public string ValueGraphic { get; set; }

        [JsonProperty("isDraggable")]
        public bool IsDraggable { get; set; }
    }
}
