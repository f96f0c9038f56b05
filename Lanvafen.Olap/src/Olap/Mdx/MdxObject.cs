namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A node of the MDX object model: a statement, a clause or an expression. MdxDomProvider parses
    /// MDX text into these nodes and prints them back.
    /// </summary>
    public abstract class MdxObject
    {
    }
}
