namespace Lanvafen.AgOlap.Controls.Gauge
{
    /// <summary>
    /// Единицы измерения размера шкалы.
    /// </summary>
    public enum SectorUnits
    {
        /// <summary>
        /// Размер шкалы измеряется в градусах относительно нуля шкалы.
        /// </summary>
        Absolute,
        /// <summary>
        /// Размер шкалы измеряется в процентах от всего разброса шкалы.
        /// </summary>
        Relative,
    }
}
