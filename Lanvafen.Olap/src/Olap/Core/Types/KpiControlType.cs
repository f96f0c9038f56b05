/*
 * KPI parts 0 to 3; the Kpi-prefixed names alias Value, Goal, Status and Trend.
 */
namespace Lanvafen.Olap.Core.Types
{
    public enum KpiControlType
    {
        Value,
        Goal,
        Status,
        Trend,
        KpiValue = Value,
        KpiGoal = Goal,
        KpiStatus = Status,
        KpiTrend = Trend
    }
}
