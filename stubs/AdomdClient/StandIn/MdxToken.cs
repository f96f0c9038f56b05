// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: a token of an MDX statement.
namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxToken
    {
        // Kinds: a word, a [bracketed name], an &[key], a number, a "string", a symbol, the end.
        public const char Word = 'W';
        public const char Name = 'B';
        public const char Key = 'K';
        public const char Number = 'N';
        public const char String = 'Q';
        public const char Symbol = 'S';
        public const char End = 'E';

        public MdxToken(char kind, string text, int position)
        {
            Kind = kind;
            Text = text;
            Position = position;
        }

        public char Kind { get; private set; }

        /// <summary>Names and keys without their brackets, strings without their quotes.</summary>
        public string Text { get; private set; }

        public int Position { get; private set; }
    }
}
