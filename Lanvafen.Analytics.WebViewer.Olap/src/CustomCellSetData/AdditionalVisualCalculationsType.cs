namespace Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData
{
    /// <summary>
    /// Тип вычисления (Нужен для выделения Total вычислений и вывода их в Setup Panel, после правления вычислений)
    /// </summary>
    public enum AdditionalVisualCalculationsType
    {
        Default,
        /// <summary>
        /// Row and column totals are kept apart from Default calculations.
        /// </summary>
        RowTotal,
        ColumnTotal
    }
}
