namespace Lanvafen.AgOlap.Controls.Layout
{
    /// <summary>
    /// Режим (состояние) редактирования отчета.
    /// </summary>
    public enum ControlModes
    {
        /// <summary>
        /// Режим просмотра.
        /// </summary>
        View,
        /// <summary>
        /// Режим редактирования.
        /// </summary>
        Edit,
    }
}
