namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Типы фильтра по значени.
    /// </summary>
    public enum ValueDataFilterType
    {
        /// <summary>
        /// Равно
        /// </summary>
        Equal,

        /// <summary>
        /// Не равно
        /// </summary>
        NotEqual,

        /// <summary>
        /// Больше
        /// </summary>
        Greater,

        /// <summary>
        /// Больше или равно
        /// </summary>
        GreaterOrEqual,

        /// <summary>
        /// Меньше
        /// </summary>
        Less, 

        /// <summary>
        /// Меньше или равно
        /// </summary>
        LessOrEqual,

        /// <summary>
        /// В диапазоне
        /// </summary>
        Between,

        /// <summary>
        /// В диапазоне (но не включая)
        /// </summary>
        BetweenNotIncluding,

        /// <summary>
        /// Не в диапазоне
        /// </summary>
        NotBetween,

        /// <summary>
        /// Не в диапазоне (не включая)
        /// </summary>
        NotBetweenNotIncluding,

        /// <summary>
        /// The names that the query designer's converter uses for the same kinds.
        /// </summary>
        GreaterThan = Greater,
        GreaterThanOrEqual = GreaterOrEqual,
        LessThan = Less,
        LessThanOrEqual = LessOrEqual,
        BetweenEx = BetweenNotIncluding,
        NotBetweenEx = NotBetweenNotIncluding
    }
}
