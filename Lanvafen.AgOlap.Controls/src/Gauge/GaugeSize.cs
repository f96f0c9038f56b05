using System;

namespace Lanvafen.AgOlap.Controls.Gauge
{
    /// <summary>
    /// Размер рисунка прибора.
    /// </summary>
    public enum GaugeSize
    {
        /// <summary>
        /// Полный круг.
        /// </summary>
        Full,
        /// <summary>
        /// Полукруг.
        /// </summary>
        Half,
        /// <summary>
        /// Четверть окружности.
        /// </summary>
        Quarter,
    }
}
