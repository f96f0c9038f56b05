namespace Lanvafen.Olap.Mdx.Builders.MdxSyntaxBuilder.Expressions
{
    /// <summary>
    /// Only makes the namespace exist: Lanvafen.AgOlap.Controls' NewSelectPositionsCommand imports it but uses nothing from it.
    /// </summary>
    internal static class ExpressionsNamespace
    {
    }
}
