/*
 * Holds the query designer options for a page. Most are on/off switches for empty-row and
 * empty-column hiding, all members, visual totals and custom calculations, plus an integer subset
 * count.
 */
namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public interface IDynamicPivotGridQueryDesignerSettings
    {
        bool GenerateCustomCalculated { get; set; }
        bool HideEmptyColumns { get; set; }
        bool HideEmptyRows { get; set; }
        bool IncludeAllMembers { get; set; }
        bool IncludeCustomCalculationsInDrillDown { get; set; }
        int SubsetCount { get; set; }
        bool UseVisualTotals { get; set; }
    }
}
