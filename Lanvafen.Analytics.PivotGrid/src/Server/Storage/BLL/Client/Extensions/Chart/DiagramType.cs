/*
 * Names six chart diagram kinds with explicit integer values from 0 to 5, so each number stays
 * fixed even if the members are reordered.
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
    /// Pie here is a diagram kind numbered 5, separate from ExtensionType.Pie, which is 2.
    /// </summary>
    public enum DiagramType : int
    {
        /// <summary>
        /// Line is 0, so an unset DiagramType reads as Line.
        /// </summary>
        Line = 0,
        Area = 1,
        Bar = 2,
        /// <summary>
        /// The stacked kinds take 3 and 4, after the plain kinds 0 to 2, instead of sitting beside
        /// Area and Bar.
        /// </summary>
        StackedArea = 3,
        StackedBar = 4,
        Pie = 5
    }
}
