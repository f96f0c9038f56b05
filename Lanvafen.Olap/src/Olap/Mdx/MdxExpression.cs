namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// An MDX expression: a set, tuple, member, number, string or any combination of them.
    /// </summary>
    public abstract class MdxExpression : MdxObject
    {
    }
}
