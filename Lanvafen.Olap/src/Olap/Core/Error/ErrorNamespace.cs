namespace Lanvafen.Olap.Core.Error
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' MemberSliderControl imports it but uses nothing from it.
    /// </summary>
    internal static class ErrorNamespace
    {
    }
}
