namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters
{
    /// <summary>
    /// Типы фильтра по меткам
    /// </summary>
    public enum LabelDataFilterType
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
        /// В диапазоне (не включая)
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
        /// Начинается с
        /// </summary>
        BeginWith,

        /// <summary>
        /// Не начинается с
        /// </summary>
        NotBeginWith,

        /// <summary>
        /// Заканчивается на
        /// </summary>
        EndWith,

        /// <summary>
        /// Не заканчивается на
        /// </summary>
        NotEndWith,

        /// <summary>
        /// Содержит
        /// </summary>
        Contain,

        /// <summary>
        /// Не содержит
        /// </summary>
        NotContain,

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
