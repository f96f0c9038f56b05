/*
 * Converts dynamically typed settings data, such as parsed JSON, into an MDX designer settings
 * wrapper, copying each setting by name and passing the nested write-back setting to its own
 * converter.
 */
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Wrappers;
using Newtonsoft.Json;

namespace Lanvafen.Olap.Core.Managers
{
	public partial class JsonMdxLayoutManager
	{
		private MDXDesignerSettingWrapper GetJsonMDXDesignerSettingWrapper(dynamic data)
		{
			var result = new MDXDesignerSettingWrapper();
			// Null data yields a wrapper left at its default values rather than null.
			if (data != null)
			{
				result.SubsetCount = data.SubsetCount;
				result.UseVisualTotals = data.UseVisualTotals;
				result.GenerateCustomCalculated = data.GenerateCustomCalculated;
				result.HideEmptyColumns = data.HideEmptyColumns;
				result.HideEmptyRows = data.HideEmptyRows;
				result.IncludeAllMembers = data.IncludeAllMembers;
				result.LoadQueryState = data.LoadQueryState;
				// The nested write-back object goes through this class's write-back converter.
				result.WriteBackSetting = GetJsonWriteBackSettingWrapper(data.WriteBackSetting);
			}
			return result;
		}
	}
}
