namespace Lanvafen.AgOlap.Controls.General.Tree
{
    /// <summary>
    /// Специальные узлы дерева.
    /// </summary>
    public enum SpecialNodes
    {
        /// <summary>
        /// Wait has value 0, so a default value means the waiting node.
        /// </summary>
        Wait,
        Error,
        LoadNext
    }
}
