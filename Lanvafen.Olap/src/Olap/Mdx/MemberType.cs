namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// The kind of a member. Lanvafen.AgOlap.Controls' DrillByControl names it in an alias but reads none of its values,
    /// so it declares none.
    /// </summary>
    public enum MemberType
    {
    }
}
