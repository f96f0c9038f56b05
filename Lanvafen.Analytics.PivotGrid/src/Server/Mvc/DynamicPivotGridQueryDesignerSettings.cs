/*
 * Holds one page's query-designer options. The constructor sets the defaults: empty rows and
 * columns hidden, visual totals on, the other flags off, and SubsetCount 0. Assign overwrites all
 * seven values from an IDynamicPivotGridQueryDesignerSettings source, and
 * DynamicPivotGridHelper.GetQueryDesignerSetting renders them.
 */
using System;

namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    public class DynamicPivotGridQueryDesignerSettings
    {
        public DynamicPivotGridQueryDesignerSettings()
        {
            Init();
        }

        private void Init()
        {
            GenerateCustomCalculated = false;
            HideEmptyColumns = true;
            HideEmptyRows = true;
            IncludeAllMembers = false;
            IncludeCustomCalculationsInDrillDown = false;
            SubsetCount = 0;
            UseVisualTotals = true;
        }

        public bool GenerateCustomCalculated { get; set; }
        public bool HideEmptyColumns { get; set; }
        public bool HideEmptyRows { get; set; }
        public bool IncludeAllMembers { get; set; }
        public bool IncludeCustomCalculationsInDrillDown { get; set; }
        public int SubsetCount { get; set; }
        public bool UseVisualTotals { get; set; }

        public void Assign(IDynamicPivotGridQueryDesignerSettings settings)
        {
            // A null source throws before any value is overwritten.
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            GenerateCustomCalculated = settings.GenerateCustomCalculated;
            HideEmptyColumns = settings.HideEmptyColumns;
            HideEmptyRows = settings.HideEmptyRows;
            IncludeAllMembers = settings.IncludeAllMembers;
            IncludeCustomCalculationsInDrillDown = settings.IncludeCustomCalculationsInDrillDown;
            SubsetCount = settings.SubsetCount;
            UseVisualTotals = settings.UseVisualTotals;
        }
    }
}
