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

        /// <summary>
        /// The names that the filter panel's parser uses for the same kinds.
        /// </summary>
        Label = LabelFilter,
        Value = ValueFilter,
        Top = TopFilter
    }
}
