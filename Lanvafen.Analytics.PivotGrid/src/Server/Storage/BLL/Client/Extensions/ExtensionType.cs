/*
 * Defines the kinds of extension that can accompany the grid (chart, vector map and pie) and the
 * styles a sparkline can be drawn in.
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
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.VectorMap;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions
{
    /// <summary>
    /// Numbered 0 to 2 by position, so Chart is the value of an unassigned field, and inserting a
    /// member would renumber the ones after it.
    /// </summary>
    public enum ExtensionType
    {
        Chart,
        VectorMap,
        Pie
    }

    /// <summary>
    /// Values are explicit, so Bar, at 0, is the default.
    /// </summary>
    public enum SparkLineTypes
	{
		Bar = 0,
		Line = 1,
		Area = 2,
		WinLoss = 3,
	}
}
