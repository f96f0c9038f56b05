namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// MDX text taken as it is: the parser makes one for each number and string literal (quotes
    /// included), and code puts whole ready-made expressions into one. The generator prints Value
    /// unchanged.
    /// </summary>
    public class MdxConstantExpression : MdxExpression
    {
        public MdxConstantExpression(string value)
        {
            Value = value;
        }

        public string Value { get; set; }
    }
}
