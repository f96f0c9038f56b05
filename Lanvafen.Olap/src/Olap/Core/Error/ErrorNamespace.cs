namespace Lanvafen.Olap.Core.Error
{
    /// <summary>
    /// Only makes the namespace exist: 003's MemberSliderControl imports it but uses nothing from it.
    /// </summary>
    internal static class ErrorNamespace
    {
    }
}
