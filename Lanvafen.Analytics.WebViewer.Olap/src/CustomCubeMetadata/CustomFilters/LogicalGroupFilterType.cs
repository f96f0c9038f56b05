namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Тип фильтра по логическ группе ориентированному на новый интелектуальный фильтр
    /// </summary>
    internal enum LogicalGroupFilterType
    {
        /// <summary>
        /// И
        /// </summary>
        And,

        /// <summary>
        /// ИЛИ
        /// </summary>
        Or,

        /// <summary>
        /// И НЕ
        /// </summary>
        NotAnd,

        /// <summary>
        /// ИЛИ НЕ
        /// </summary>
        NotOr

    }
}
