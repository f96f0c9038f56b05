/*
 * Pairs one Level with the filter nodes applied to it, read and written through
 * SmartCustomFilterConverter because the items are abstract nodes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lanvafen.Analytics.WebViewer.Olap.Utility;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
	public class LevelFilterDescription
	{
		[JsonProperty("level")]
		public Level Level { get; set; }

		[JsonProperty("filters"), JsonConverter(typeof(SmartCustomFilterConverter))]
		public List<TreeNodeFilterDescription> Filters { get; set; }
	}
}
