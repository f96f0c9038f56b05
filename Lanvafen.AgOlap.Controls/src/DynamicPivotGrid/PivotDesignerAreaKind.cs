namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
    /// <summary>
    /// Перечисление областей компонента DynamicPivotGridControl для 
    /// методов контекстного меню.
    /// </summary>
    public enum PivotDesignerAreaKind
    {
        /// <summary>
        /// Same members in the same order as FiltersAreaTypes, so their numeric values coincide.
        /// </summary>
        Columns,
        Rows,
        Data,
        Filters
    }
}
