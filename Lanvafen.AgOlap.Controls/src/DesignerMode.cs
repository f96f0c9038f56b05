namespace Lanvafen.AgOlap.Controls
{
    /// <summary>
    /// Режим конструктора.
    /// </summary>
    public enum DesignerMode
    {
        /// <summary>
        /// Режим разметки.
        /// </summary>
        MdxLayout,
        /// <summary>
        /// Режим редактирования текста.
        /// </summary>
        MdxText,
    }
}
