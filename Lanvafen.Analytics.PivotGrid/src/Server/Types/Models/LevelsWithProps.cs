/*
 * Pairs a sequence of level descriptions with a sequence of level property descriptions,
 * serialized under levels and properties.
 */
using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Olap.Core.Metadata;
using System.Collections.Generic;

namespace Lanvafen.Analytics.PivotGrid.Server.Types.Models
{
    public class LevelsWithProps
    {
        /// <summary>
        /// Fully qualified to select the CustomCubeMetadata Level type.
        /// </summary>
        [JsonProperty("levels")]
        public IEnumerable<Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Level> Levels { get; set; }
        [JsonProperty("properties")]
        public IEnumerable<LevelPropertyInfo> Properties { get; set; }
    }
}
