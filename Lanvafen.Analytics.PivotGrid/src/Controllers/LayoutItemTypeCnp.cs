/*
 * Enumerates the two kinds of layout item the controllers handle, hierarchy and level, with their
 * values fixed at 0 and 1.
 */
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Olap.Mdx;
using DataAccess = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL;
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions;
using Actions = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.CustomCellsConditions;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;

namespace Lanvafen.Analytics.PivotGrid.Controllers
{
	/// <summary>
	/// These numbers differ from DynamicPivotGridLayoutItemType, where Hierarchy is 1 and Level is
	/// 2. A plain cast between the two enums therefore gives the wrong item.
	/// </summary>
	public enum LayoutItemTypeCnp
	{
		// Параметр
		Hierarchy = 0, // Параметр - иерархия
		// Атрибут
		Level = 1, // Атрибут - уровень
	}
}
