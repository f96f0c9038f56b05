namespace Lanvafen.Analytics.PivotGrid.Server.Types
{
    /// <summary>
    /// Определяет тип действия пользователя над выбранным элементом грида
    /// </summary>
    public enum MemberActionType
    {
        /// <summary>
        /// Развернуть
        /// </summary>
        Expand,

        /// <summary>
        /// Свернуть
        /// </summary>
        Collapse,

        /// <summary>
        /// Детализировать
        /// </summary>
        DrillDown,

        /// <summary>
        /// Детализировать с родителем
        /// </summary>
        DrillDownWithParent
    }
}
