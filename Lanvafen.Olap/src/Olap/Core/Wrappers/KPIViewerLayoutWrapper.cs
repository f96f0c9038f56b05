namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// A stored layout of the KPI viewer; the storage list tells such content by this type's name.
    /// </summary>
    public class KPIViewerLayoutWrapper
    {
    }
}
