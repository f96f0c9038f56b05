namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Тип фильра
    /// </summary>
    public enum DataFilterType
    {
        /// <summary>
        /// Фильтр по меткам
        /// </summary>
        LabelFilter,

        /// <summary>
        /// Фильтр по значению меры
        /// </summary>
        ValueFilter,

        /// <summary>
        /// Фильтр по N-первых значений
        /// </summary>
        TopFilter,
    }
}
