namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata
{
    public enum HierarchyType
    {
        /// <summary>
        /// Обычные иерархии, а так же именованное множество
        /// </summary>
        User = 1,

        /// <summary>
        /// Attribute is zero, so an unset value reads as Attribute.
        /// </summary>
        Attribute = 0,

        ParentChild = 2
    };
}
