namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// An operator before its operand: NOT, - or +.
    /// </summary>
    public class MdxUnaryExpression : MdxExpression
    {
        public MdxUnaryExpression(string op, MdxExpression operand)
        {
            Operator = op;
            Operand = operand;
        }

        public string Operator { get; set; }

        public MdxExpression Operand { get; set; }
    }
}
