/*
 * Describes a dynamic pivot grid page: its identity, cube and display options, plus accessors for
 * its query designer settings, layout fields and calculated items. It also defines the four areas
 * a field can occupy.
 */
using System;
using System.Collections.Generic;
using Lanvafen.Analytics.PivotGrid.Server.Storage.BLL.Client;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public interface IDynamicPivotGridPage
    {
        String Id { get; set; }
        String Caption { get; set; }
        String CubeName { get; set; }
        Boolean AutoExecuteMdxQuery { get; set; }
        /// <summary>
        /// Typed as Int32 rather than an enum, so any integer fits here. The same-named enum in the
        /// storage client namespace numbers its modes 0 to 4.
        /// </summary>
        Int32 PlacementLayoutModeQueryDesigner { get; set; }
        Boolean ShowMetadataAndQueryDesigner { get; set; }
        IDynamicPivotGridQueryDesignerSettings GetQueryDesignerSettings();
        IList<IDynamicPivotGridLayoutItem> GetFields();
        IList<IDynamicPivotGridCustomCalculatedItem> GetCustomCalculatedItems();
    }

    public enum DynamicPivotGridLayoutArea
    {
        Columns,
        Rows,
        Filters,
        Data
    }
}
