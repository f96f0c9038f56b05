namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// The slicer of a SELECT: WHERE Expression.
    /// </summary>
    public class MdxWhereClause : MdxObject
    {
        public MdxExpression Expression { get; set; }
    }
}
