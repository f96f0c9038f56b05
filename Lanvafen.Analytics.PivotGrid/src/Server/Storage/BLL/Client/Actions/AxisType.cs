/*
 * Declares the two grid axes for the client's actions as an enum with fixed numbers, so an axis
 * stored as a number keeps its meaning even if the members are reordered.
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

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions
{
    /// <summary>
    /// The values are explicit, so columns is always 0 and rows is always 1.
    /// </summary>
    public enum AxisType
    {
        /// <summary>
        /// An unset AxisType reads as Columns, since 0 is its default.
        /// </summary>
        Columns = 0,
        /// <summary>
        /// Casting any other number gives a value that matches neither member.
        /// </summary>
        Rows = 1
    }
}
