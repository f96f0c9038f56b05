namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A set in braces: {a, b, c}, or {} when Elements is empty.
    /// </summary>
    public class MdxSetExpression : MdxExpression
    {
        public MdxSetExpression()
        {
            Elements = new MdxObjectList<MdxExpression>();
        }

        public MdxObjectList<MdxExpression> Elements { get; private set; }
    }
}
