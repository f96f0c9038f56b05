namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Тип статистики для фильтрации по N-первым значениям
    /// </summary>
    public enum TopDataFilterTargetType
    {
        /// <summary>
        /// Кол-во элементов
        /// </summary>
        Items,

        /// <summary>
        /// Проценты
        /// </summary>
        Percent,

        /// <summary>
        /// Суммарное значение меры
        /// </summary>
        Sum,

        /// <summary>
        /// Whose members are ranked (the query designer's converter reads these): all rows,
        /// the current row, or the last member.
        /// </summary>
        AllRows,
        CurrentRow,
        LastMember
    }
}
