namespace garsaNex.XamlCore.XamlExtensions
{
    /// <summary>
    /// Only makes the namespace exist: seven of Lanvafen.AgOlap.Controls' files import it. The one member they take from it,
    /// GetValueOrCreate on a DependencyObject (CellGeneratorBase.cs), garsaNex.XamlCore holds in garsaNex.XamlCore.Extensions.
    /// </summary>
    internal static class XamlExtensionsNamespace
    {
    }
}
