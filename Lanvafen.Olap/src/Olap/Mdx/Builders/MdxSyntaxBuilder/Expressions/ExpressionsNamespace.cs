namespace Lanvafen.Olap.Mdx.Builders.MdxSyntaxBuilder.Expressions
{
    /// <summary>
    /// Only makes the namespace exist: 003's NewSelectPositionsCommand imports it but uses nothing from it.
    /// </summary>
    internal static class ExpressionsNamespace
    {
    }
}
