namespace garsaNex.Core.Data.Mdx
{
    /// <summary>
    /// Only makes the namespace exist: 003's SelectPositionsCommandBase.cs imports it but uses nothing from it.
    /// </summary>
    internal static class MdxNamespace
    {
    }
}
