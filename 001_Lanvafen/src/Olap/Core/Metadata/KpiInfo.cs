namespace Lanvafen.Olap.Core.Metadata
{
    /// <summary>
    /// A KPI; Custom_Kpi* hold the MDX of its value, goal, status and trend.
    /// </summary>
    public class KpiInfo : InfoBase
    {
        public string DisplayFolder { get; set; }

        public string Custom_KpiValue { get; set; }

        public string Custom_KpiGoal { get; set; }

        public string Custom_KpiStatus { get; set; }

        public string Custom_KpiTrend { get; set; }

        public string StatusGraphic { get; set; }

        public string TrendGraphic { get; set; }
    }
}
