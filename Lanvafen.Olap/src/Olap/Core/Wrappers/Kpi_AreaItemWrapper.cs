using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// One part (value, goal, status or trend) of a KPI; the Custom_Kpi* property of that part holds
    /// its MDX.
    /// </summary>
    public class Kpi_AreaItemWrapper : AreaItemWrapper
    {
        public Kpi_AreaItemWrapper()
        {
        }

        public Kpi_AreaItemWrapper(KpiInfo kpiInfo, KpiControlType type)
        {
            Type = type;
            Name = kpiInfo.Name;
            Caption = kpiInfo.Caption;
            Custom_KpiValue = kpiInfo.Custom_KpiValue;
            Custom_KpiGoal = kpiInfo.Custom_KpiGoal;
            Custom_KpiStatus = kpiInfo.Custom_KpiStatus;
            Custom_KpiTrend = kpiInfo.Custom_KpiTrend;
        }

        public string Name { get; set; }

        public KpiControlType Type { get; set; }

        public string Custom_KpiValue { get; set; }

        public string Custom_KpiGoal { get; set; }

        public string Custom_KpiStatus { get; set; }

        public string Custom_KpiTrend { get; set; }

        /// <summary>
        /// The KPI part (KpiType) that a control type stands for.
        /// </summary>
        public KpiType GetKpiControlType(KpiControlType type)
        {
            switch (type)
            {
                case KpiControlType.Goal:
                    return KpiType.Goal;
                case KpiControlType.Status:
                    return KpiType.Status;
                case KpiControlType.Trend:
                    return KpiType.Trend;
                default:
                    return KpiType.Value;
            }
        }
    }
}
