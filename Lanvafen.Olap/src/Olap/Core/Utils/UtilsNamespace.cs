namespace Lanvafen.Olap.Core.Utils
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' DrillByControl and UpdateSkeletonManager import it but use nothing from it.
    /// </summary>
    internal static class UtilsNamespace
    {
    }
}
