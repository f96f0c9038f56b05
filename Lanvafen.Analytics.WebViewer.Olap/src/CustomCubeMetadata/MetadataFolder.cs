using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// A display folder (or measure group) of the metadata tree; Children holds its folders and
    /// items.
    /// </summary>
    public class MetadataFolder
    {
        public MetadataFolder()
        {
            Children = new List<object>();
        }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonProperty("iconExpanded")]
        public string IconExpanded { get; set; }

        [JsonProperty("children")]
        public List<object> Children { get; set; }
    }
}
