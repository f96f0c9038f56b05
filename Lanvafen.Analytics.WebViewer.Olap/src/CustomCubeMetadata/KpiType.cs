namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    /// <summary>
    /// Тип KPI
    /// </summary>
    public enum KpiType
    {
        /// <summary>
        /// Цель
        /// </summary>
        Goal,
        /// <summary>
        /// Значение
        /// </summary>
        Value,
        /// <summary>
        /// Тенденция
        /// </summary>
        Trend,
        /// <summary>
        /// Статус
        /// </summary>
        Status
    }
}
