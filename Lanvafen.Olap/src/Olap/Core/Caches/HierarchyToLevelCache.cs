namespace Lanvafen.Olap.Core.Caches
{
    /// <summary>
    /// Handed through the reading of one cell set's axes, which share it.
    /// </summary>
    public class HierarchyToLevelCache
    {
    }
}
