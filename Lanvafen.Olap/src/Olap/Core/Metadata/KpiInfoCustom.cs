/*
 * Copies a KPI's names, folder, part expressions and graphics into a new object that also records
 * which part (Type) it stands for.
 */
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// One part (Type) of a KPI, as a copy of the KPI.
    /// </summary>
    public class KpiInfoCustom : KpiInfo
    {
        /// <summary>
        /// Each value is read once here, so later changes to the source KPI do not reach the copy.
        /// </summary>
        public KpiInfoCustom(KpiInfo kpi)
        {
            Name = kpi.Name;
            Caption = kpi.Caption;
            UniqueName = kpi.UniqueName;
            DisplayFolder = kpi.DisplayFolder;
            Custom_KpiValue = kpi.Custom_KpiValue;
            Custom_KpiGoal = kpi.Custom_KpiGoal;
            Custom_KpiStatus = kpi.Custom_KpiStatus;
            Custom_KpiTrend = kpi.Custom_KpiTrend;
            StatusGraphic = kpi.StatusGraphic;
            TrendGraphic = kpi.TrendGraphic;
        }

        public KpiType Type { get; set; }
    }
}
