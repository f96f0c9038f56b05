namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// WITH MEMBER Name AS Expression, followed by its calculation properties
    /// (, FORMAT_STRING = "#,0", SOLVE_ORDER = 1 ...).
    /// </summary>
    public class MdxWithMemberItem : MdxWithClauseItem
    {
        public MdxWithMemberItem()
        {
            CalcProperties = new MdxObjectList<MdxCalcProperty>();
        }

        public MdxObjectList<MdxCalcProperty> CalcProperties { get; private set; }
    }
}
