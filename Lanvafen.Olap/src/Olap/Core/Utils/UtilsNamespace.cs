namespace Lanvafen.Olap.Core.Utils
{
    /// <summary>
    /// Only makes the namespace exist: 003's DrillByControl and UpdateSkeletonManager import it but use nothing from it.
    /// </summary>
    internal static class UtilsNamespace
    {
    }
}
