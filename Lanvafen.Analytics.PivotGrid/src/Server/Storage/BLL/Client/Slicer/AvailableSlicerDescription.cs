/*
 * JSON description of an available slicer: caption, unique names, and layout sizes for maximum
 * height, column count and button width, all stored as Int32.
 */
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Slicer
{
    public class AvailableSlicerDescription
    {
        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("uniqueName")]
        public string UniqueName { get; set; }

        [JsonProperty("hierarchyUniqueName")]
        public string HierarchyUniqueName { get; set; }

        [JsonProperty("maxHeight")]
        public int MaxHeight { get; set; }

        [JsonProperty("columnCount")]
        public int ColumnCount { get; set; }

        [JsonProperty("buttonWidth")]
        public int ButtonWidth { get; set; }
    }
}
