/*
 * Defines where a data viewer places its extension relative to the grid and how the query designer
 * arranges its metadata and designer panels. It also says whether an initial source is a saved
 * state or a query.
 */
using System.ComponentModel;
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

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client
{
    /// <summary>
    /// The attribute names NoExtension as the default. This also matches 0, the value an unassigned
    /// field of this enum takes.
    /// </summary>
    [DefaultValue(PlacementLayoutModeDataViewer.NoExtension)]
    public enum PlacementLayoutModeDataViewer
    {
        NoExtension = 0,
        ExtensionAbove = 1,
        ExtensionBelow = 2,
        ExtensionRight = 3,
        ExtensionLeft = 4,
        ExtensionOnly = 5
    }

    public enum PlacementLayoutModeQueryDesigner
    {
        MetadataAndQueryDesignerSideBySide = 0,
        MetadataAndQueryDesignerStacked = 1,
        MetadataOnly = 2,
        QueryDesignerOnly2X2 = 3,
        QueryDesignerOnly1X4 = 4
    }

    /// <summary>
    /// State is 0 and Query is 1 by declaration order.
    /// </summary>
    public enum InitialSourceType
    {
        State,
        Query
    }
}
