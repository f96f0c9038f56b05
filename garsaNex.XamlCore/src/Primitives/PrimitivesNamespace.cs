namespace garsaNex.XamlCore.Primitives
{
    /// <summary>
    /// Only makes the namespace exist: 012's ResizableBehavior.cs imports it but uses nothing from it.
    /// </summary>
    internal static class PrimitivesNamespace
    {
    }
}
