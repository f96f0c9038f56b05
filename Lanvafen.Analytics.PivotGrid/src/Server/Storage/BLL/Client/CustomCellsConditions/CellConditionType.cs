/*
 * Enumerates the comparison kinds a custom cell condition can use, from equality and ordering
 * tests to several range tests.
 */
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;
using Lanvafen.Analytics.WebViewer.Olap;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata;
using Lanvafen.Olap.Mdx;
using DataAccess = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL;
using Newtonsoft.Json;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Extensions;
using Actions = Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Actions;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.Sorting;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.CustomCellsConditions;

namespace Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client.CustomCellsConditions
{
    /// <summary>
    /// Every member has an explicit number from 0 to 10, so reordering the declarations leaves
    /// existing values unchanged. None is 0, which makes it the value of an unset field.
    /// </summary>
    public enum CellConditionType
    {
        None = 0,
        Equal = 1,
        NotEqual = 2,
        Between = 3,
        NotBetween = 4,
        Less = 5,
        Greater = 6,
        GreaterOrEqual = 7,
        LessOrEqual = 8,
        BetweenNotIncluding = 9,
        NotBetweenNotIncluding = 10
    }
}
