/*
 * Declares where a chart element may be placed, with fixed numbers; None comes last, so the four
 * sides hold 0 to 3.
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

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions.Chart
{
    /// <summary>
    /// None is 4 rather than 0, so default(Position) is Top and not None.
    /// </summary>
    public enum Position : int
    {
        /// <summary>
        /// An unset Position reads as Top, so a field that should be None must be set to it
        /// explicitly.
        /// </summary>
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3,
        /// <summary>
        /// Casting 5 or above gives no error but matches no member.
        /// </summary>
        None = 4
    }
}
