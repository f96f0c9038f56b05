namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Тип фильтра 'По первым N'
    /// </summary>
    public enum TopDataFilterType
    {
        /// <summary>
        /// 'Верхние' элементы
        /// </summary>
        Top,

        /// <summary>
        /// 'Нижние' элементы
        /// </summary>
        Bottom
    }
}
