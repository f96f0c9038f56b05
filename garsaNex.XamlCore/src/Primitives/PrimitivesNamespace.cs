namespace garsaNex.XamlCore.Primitives
{
    /// <summary>
    /// Only makes the namespace exist: garsaNex.UI's ResizableBehavior.cs imports it but uses nothing from it.
    /// </summary>
    internal static class PrimitivesNamespace
    {
    }
}
