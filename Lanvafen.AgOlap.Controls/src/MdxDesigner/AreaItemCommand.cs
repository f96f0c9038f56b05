namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// Команды, выполняемые с элементами области при нажатии на кнопку.
    /// </summary>
    public enum AreaItemCommand
    {
        /// <summary>
        /// Передвинуть.
        /// </summary>
        MoveUp,
        /// <summary>
        /// Передвинуть вниз.
        /// </summary>
        MoveDown,
        /// <summary>
        /// Удалить.
        /// </summary>
        Remove
    }
}
