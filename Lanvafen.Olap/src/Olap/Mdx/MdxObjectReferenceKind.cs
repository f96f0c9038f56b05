namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// What an object reference names: a path as written (the parser's kind), or a member.
    /// </summary>
    public enum MdxObjectReferenceKind
    {
        Path,
        Member
    }
}
