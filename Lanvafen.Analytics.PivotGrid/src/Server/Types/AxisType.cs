namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    /// <summary>
    /// Определяет тип оси
    /// </summary>
    public enum AxisType
    {
        /// <summary>
        /// Ось Columns
        /// </summary>
        Columns,

        /// <summary>
        /// Ось Rows
        /// </summary>
        Rows
    }
}
