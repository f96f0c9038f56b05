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
        NotOr
    }
}
