namespace Lanvafen.AgOlap.Controls.Filters
{
    /// <summary>
    /// Перечисление областей в которых расположены фильтры.
    /// </summary>
    public enum FiltersAreaTypes
    {
        /// <summary>
        /// Same members in the same order as PivotDesignerAreaKind, so their numeric values
        /// coincide.
        /// </summary>
        Columns,
        Rows,
        Data,
        Filters
    }
}
