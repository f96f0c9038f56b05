namespace Lanvafen.AgOlap.Controls.ToolBar
{
    /// <summary>
    /// Информация о команде.
    /// </summary>
    public interface ICommandInfo
    {
        /// <summary>
        /// Подпись команды.
        /// </summary>
        string Caption { get; set; }
        /// <summary>
        /// Горячая клавиша. Если не указано, горячая клавиша будет сформирована из Caption.
        /// </summary>
        string Shortcut { get; set; }
    }
}
