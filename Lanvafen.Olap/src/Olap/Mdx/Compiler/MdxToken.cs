namespace Lanvafen.Olap.Mdx.Compiler
{
    internal class MdxToken
    {
        public MdxToken(MdxTokenKind kind, string text, int position)
        {
            Kind = kind;
            Text = text;
            Position = position;
        }

        public MdxTokenKind Kind { get; private set; }

        /// <summary>
        /// The token as written in the query.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Offset of the token's first character in the query.
        /// </summary>
        public int Position { get; private set; }
    }
}
