namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// Two operands and an operator between them. Operator is the operator's text, with words in
    /// upper case: *, /, +, -, :, =, &lt;&gt;, &lt;, &lt;=, &gt;, &gt;=, IS, AND, OR, XOR, and AS for a
    /// set alias ({set} AS [Name]).
    /// </summary>
    public class MdxBinaryExpression : MdxExpression
    {
        public MdxBinaryExpression(MdxExpression left, string op, MdxExpression right)
        {
            Left = left;
            Operator = op;
            Right = right;
        }

        public MdxExpression Left { get; set; }

        public string Operator { get; set; }

        public MdxExpression Right { get; set; }
    }
}
