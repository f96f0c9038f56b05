namespace Lanvafen.Olap.Mdx
{
    /// <summary>
    /// A property or method applied with a dot to an expression: Target.Name, such as
    /// [Geo].&amp;[DE].Children or [Geo].CurrentMember.Properties("Key"). Arguments is null when no
    /// brackets follow the name, and holds the arguments (possibly none) when they do, as in
    /// [Geo].Levels(0).
    /// </summary>
    public class MdxPropertyExpression : MdxExpression
    {
        public MdxPropertyExpression(MdxExpression target, string name)
        {
            Target = target;
            Name = name;
        }

        public MdxExpression Target { get; set; }

        public string Name { get; set; }

        public MdxObjectList<MdxExpression> Arguments { get; set; }
    }
}
