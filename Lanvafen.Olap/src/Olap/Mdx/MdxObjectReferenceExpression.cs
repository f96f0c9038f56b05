namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A name: a dotted path such as [Geo].[Country].&amp;[DE] or [Measures].[Sales], or a single
    /// bare word such as RECURSIVE or BACK_COLOR. UniqueName holds the whole name as written and
    /// is printed unchanged.
    /// </summary>
    public class MdxObjectReferenceExpression : MdxExpression
    {
        public MdxObjectReferenceExpression(string uniqueName)
            : this(uniqueName, null, MdxObjectReferenceKind.Path)
        {
        }

        public MdxObjectReferenceExpression(string uniqueName, string caption, MdxObjectReferenceKind kind)
        {
            UniqueName = uniqueName;
            Caption = caption;
            Kind = kind;
        }

        public string UniqueName { get; set; }

        public string Caption { get; private set; }

        public MdxObjectReferenceKind Kind { get; private set; }
    }
}
