namespace Lanvafen.Olap.Mdx.Compiler
{
    /// <summary>
    /// Settings of MdxDomProvider.GenerateMdxFromDom. The generator has a single output form, so
    /// there is nothing to set yet.
    /// </summary>
    public class MdxGeneratorOptions
    {
    }
}
