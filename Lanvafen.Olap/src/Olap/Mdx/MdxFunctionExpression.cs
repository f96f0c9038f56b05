namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A function call such as Hierarchize(set) or DrillDownMember(set, set, RECURSIVE). An argument
    /// left out, as in Descendants(m, , AFTER), is a null entry in Arguments.
    /// </summary>
    public class MdxFunctionExpression : MdxExpression
    {
        public MdxFunctionExpression(string name)
        {
            Name = name;
            Arguments = new MdxObjectList<MdxExpression>();
        }

        public string Name { get; set; }

        public MdxObjectList<MdxExpression> Arguments { get; private set; }
    }
}
