namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// WITH SET Name AS Expression.
    /// </summary>
    public class MdxWithSetItem : MdxWithClauseItem
    {
    }
}
