namespace garsaNex.XamlCore.XamlExtensions
{
    /// <summary>
    /// Only makes the namespace exist: seven of 003's files import it. The one member they take from it,
    /// GetValueOrCreate on a DependencyObject (CellGeneratorBase.cs), 013 holds in garsaNex.XamlCore.Extensions.
    /// </summary>
    internal static class XamlExtensionsNamespace
    {
    }
}
