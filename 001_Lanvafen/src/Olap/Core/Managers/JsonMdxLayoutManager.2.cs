using Lanvafen.Olap.Core.Dimension;
using Lanvafen.Olap.Core.Providers;
using Lanvafen.Olap.Core.Wrappers;
using Lanvafen.Olap.Mdx.Extensions;
using Lanvafen.Olap.Mdx.MdxFunctions.Commands;
using Lanvafen.Olap.Mdx.MdxFunctions.Contracts;
using Lanvafen.Olap.Mdx.MdxFunctions.Extensions;
using Lanvafen.Olap.Mdx.MdxFunctions.MdxExpTree;
using Lanvafen.Olap.Mdx.MdxFunctions.Mql;
using Lanvafen.Olap.Mdx.MdxFunctions.Tree;
using Lanvafen.Olap.Mdx.MdxQueryDom;
using Lanvafen.Olap.Mdx.MetadataAccess;
using Lanvafen.Olap.Core.Json;
using Newtonsoft.Json;
using Lanvafen.Olap.Core.Managers.Interfaces;

namespace Lanvafen.Olap.Core.Managers
{
	public partial class JsonMdxLayoutManager
	{
		private MDXDesignerSettingWrapper GetJsonMDXDesignerSettingWrapper(dynamic data)
		{
			var result = new MDXDesignerSettingWrapper();
			if (data != null)
			{
				result.SubsetCount = data.SubsetCount;
				result.UseVisualTotals = data.UseVisualTotals;
				result.GenerateCustomCalculated = data.GenerateCustomCalculated;
				result.HideEmptyColumns = data.HideEmptyColumns;
				result.HideEmptyRows = data.HideEmptyRows;
				result.IncludeAllMembers = data.IncludeAllMembers;
				result.LoadQueryState = data.LoadQueryState;
				result.WriteBackSetting = GetJsonWriteBackSettingWrapper(data.WriteBackSetting);
			}
			return result;
		}
	}
}
