using Lanvafen.Olap.Core.Interfaces;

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

        /// <summary>
        /// How a part of the KPI is named in MDX: the name that the server gives the part, else the
        /// part's KPI function (KPIGoal("Name") for one).
        /// </summary>
        public string ToMdxString(KpiType type)
        {
            string part;
            string function;
            switch (type)
            {
                case KpiType.Goal:
                    part = Custom_KpiGoal;
                    function = "KPIGoal";
                    break;
                case KpiType.Status:
                    part = Custom_KpiStatus;
                    function = "KPIStatus";
                    break;
                case KpiType.Trend:
                    part = Custom_KpiTrend;
                    function = "KPITrend";
                    break;
                default:
                    part = Custom_KpiValue;
                    function = "KPIValue";
                    break;
            }
            return string.IsNullOrEmpty(part) ? string.Format("{0}(\"{1}\")", function, Name) : part;
        }
    }
}
