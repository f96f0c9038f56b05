namespace Lanvafen.AgOlap.Controls.General
{
    /// <summary>
    /// Перечисление значений иконки для показа в ленте.
    /// </summary>
    public enum StatusIconBandControl
    {
        /// <summary>
        /// Информация.
        /// </summary>
        Information = 0,
        /// <summary>
        /// Предупреждение.
        /// </summary>
        Warning = 1,
        /// <summary>
        /// Ошибка.
        /// </summary>
        Error = 2,
        /// <summary>
        /// Обработка завершена успешно.
        /// </summary>
        Ok = 3,
    }
}
