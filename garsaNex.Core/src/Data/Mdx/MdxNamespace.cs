namespace garsaNex.Core.Data.Mdx
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' SelectPositionsCommandBase.cs imports it but uses nothing from it.
    /// </summary>
    internal static class MdxNamespace
    {
    }
}
