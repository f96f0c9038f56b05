namespace Lanvafen.AgOlap.Controls.DynamicPivotGrid
{
    /// <summary>
    /// Вид изменения в конструкторе запроса по областям.
    /// </summary>
    internal enum AreasQueryDesignerChangeAction
    {
        /// <summary>
        /// AreaItem has value 0 and is the default.
        /// </summary>
        AreaItem,
        Filter
    }
}
