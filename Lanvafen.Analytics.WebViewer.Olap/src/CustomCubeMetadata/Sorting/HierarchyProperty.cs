namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.Sorting
{
    /// <summary>
    /// Тип свойства элемента иерархии.
    /// </summary>
    public enum HierarchyProperty
    {
        /// <summary>
        /// Caption is zero, so an unset property sorts by caption.
        /// </summary>
        Caption = 0,
        Key0 = 1
    }
}
