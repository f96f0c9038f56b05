namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// One definition of a WITH clause: Name AS Expression.
    /// </summary>
    public abstract class MdxWithClauseItem : MdxObject
    {
        public MdxObjectReferenceExpression Name { get; set; }

        public MdxExpression Expression { get; set; }
    }
}
