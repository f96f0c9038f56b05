namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// Оси куба
    /// </summary>
    public enum AxisEnum
    {
        /// <summary>
        /// Строки куба
        /// </summary>
        Rows,

        /// <summary>
        /// Столбцы куба
        /// </summary>
        Columns,

        /// <summary>
        /// Дополнительное измерение или атрибут
        /// </summary>
        None
    }
}
