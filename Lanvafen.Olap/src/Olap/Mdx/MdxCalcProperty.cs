namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A calculation property of a WITH MEMBER item: Name = Expression, such as
    /// FORMAT_STRING = "#,0".
    /// </summary>
    public class MdxCalcProperty : MdxObject
    {
        public MdxCalcProperty(string name, MdxExpression expression)
        {
            Name = name;
            Expression = expression;
        }

        public string Name { get; set; }

        public MdxExpression Expression { get; set; }
    }
}
