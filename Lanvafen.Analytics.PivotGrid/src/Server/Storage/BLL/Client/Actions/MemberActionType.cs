/*
 * Lists the actions a user can apply to a member in the grid: expanding, collapsing, and two
 * drill-down variants.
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
    /// Members have no explicit values, so they are numbered 0 to 3 in declaration order. Inserting
    /// a member earlier in the list shifts the numbers of those after it.
    /// </summary>
    public enum MemberActionType
    {
        Expand,
        Collapse,
        DrillDown,
        DrillDownWithParent
    }
}
