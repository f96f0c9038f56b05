namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
    /// <summary>
    /// Тип группировки
    /// </summary>
    public enum GroupOperation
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
        NotOr,

        /// <summary>
        /// The names that the filter panel's parser (AndNot, OrNot) and the query designer's
        /// converter (Except, Intercept) use for the same operations.
        /// </summary>
        AndNot = NotAnd,
        OrNot = NotOr,
        Except = NotAnd,
        Intercept = NotOr
    }
}
