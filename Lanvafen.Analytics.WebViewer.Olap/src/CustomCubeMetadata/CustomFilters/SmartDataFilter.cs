using Newtonsoft.Json;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
	/// <summary>
	/// Фильтр, куда входят интерактивный и умный пользовательские фильтры, 
	/// заданные администратором
	/// </summary>
	public class SmartDataFilter
	{
		[JsonProperty("isUsed")]
		public bool IsUsed { get; set; }

		/// <summary>
		/// The JSON key is "filterTreeDescription", not "levels"; renaming the property leaves
		/// stored JSON unchanged.
		/// </summary>
		[JsonProperty("filterTreeDescription")]
		public List<LevelFilterDescription> Levels { get; set; }
	}
}
