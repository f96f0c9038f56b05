namespace Lanvafen.Olap.Core.Interfaces
{
    /// <summary>
    /// A part of a KPI.
    /// </summary>
    public enum KpiType
    {
        Value,
        Goal,
        Status,
        Trend,
        KPIStatus = Status
    }
}
