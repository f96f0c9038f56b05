namespace Lanvafen.AgOlap.Controls.ValueCopy
{
    /// <summary>
    /// Тип состояния координаты.
    /// </summary>
    public enum CoordinateStateTypes
    {
        /// <summary>
        /// Неопределенное.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Разрешено.
        /// </summary>
        Enabled = 1,

        /// <summary>
        /// Запрещено.
        /// </summary>
        Disabled = 2,

        /// <summary>
        /// Только для просмотра.
        /// </summary>
        Readonly = 3
    }
}
