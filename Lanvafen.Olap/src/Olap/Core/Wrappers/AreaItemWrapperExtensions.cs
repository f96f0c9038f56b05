using System.Collections.Generic;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    public static class AreaItemWrapperExtensions
    {
        /// <summary>
        /// The unique names of the measures that the data area's items stand for, in the area's
        /// order: a measure's unique name, a calculated member's name, a KPI part's expression. The
        /// cell set's measures are put in this order (ExportOptions.MeasureItemsOrder).
        /// </summary>
        public static List<string> GetMeasureItemOrder(this List<AreaItemWrapper> dataAreaWrappers)
        {
            var order = new List<string>();
            foreach (var wrapper in dataAreaWrappers)
            {
                string name = null;
                var measure = wrapper as Measure_AreaItemWrapper;
                if (measure != null)
                    name = measure.UniqueName;
                var calculatedMember = wrapper as CalculatedMember_AreaItemWrapper;
                if (calculatedMember != null)
                    name = calculatedMember.Name;
                var kpi = wrapper as Kpi_AreaItemWrapper;
                if (kpi != null)
                    name = GetKpiPartExpression(kpi);
                if (!string.IsNullOrEmpty(name))
                    order.Add(name);
            }
            return order;
        }

        private static string GetKpiPartExpression(Kpi_AreaItemWrapper kpi)
        {
            switch (kpi.Type)
            {
                case KpiControlType.Goal:
                    return kpi.Custom_KpiGoal;
                case KpiControlType.Status:
                    return kpi.Custom_KpiStatus;
                case KpiControlType.Trend:
                    return kpi.Custom_KpiTrend;
                default:
                    return kpi.Custom_KpiValue;
            }
        }
    }
}
