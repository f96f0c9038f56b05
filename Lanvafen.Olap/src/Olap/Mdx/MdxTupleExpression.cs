namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A parenthesised list: (a, b, c). The parser also reads a single parenthesised expression,
    /// such as ([Measures].[Sales] > 1), as a tuple of one member, so the brackets are kept.
    /// </summary>
    public class MdxTupleExpression : MdxExpression
    {
        public MdxTupleExpression()
        {
            Members = new MdxObjectList<MdxExpression>();
        }

        public MdxObjectList<MdxExpression> Members { get; private set; }
    }
}
