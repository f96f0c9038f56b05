/*
 * Scans the text once from left to right and records each token with its raw text and starting
 * offset. The list always ends with an End token at the text length, which the parser relies on to
 * stop. The first character of each token decides its kind, and each Skip helper returns the index
 * just past what it read. Lexical faults throw through MdxParser.Error, so they carry a line and
 * column.
 */
using System;
using System.Collections.Generic;

namespace Lanvafen.Olap.Mdx.Compiler
{
    /// <summary>
    /// Splits MDX text into tokens. Whitespace and comments (/* */, // and --) are skipped.
    /// </summary>
    internal static class MdxTokenizer
    {
        /// <summary>
        /// These are tried before the one-character symbols, so "&lt;&gt;" is one token and not
        /// "&lt;" then "&gt;".
        /// </summary>
        private static readonly string[] TwoCharSymbols = { "<>", "<=", ">=" };
        /// <summary>
        /// '&amp;' is not in this list. An '&amp;' that is not followed by '[' falls through to
        /// "unexpected character".
        /// </summary>
        private const string OneCharSymbols = "(){},.:;*/+-=<>";

        public static List<MdxToken> Tokenize(string text)
        {
            var tokens = new List<MdxToken>();
            int i = 0;
            while (true)
            {
                i = SkipBlanks(text, i);
                if (i >= text.Length)
                {
                    tokens.Add(new MdxToken(MdxTokenKind.End, string.Empty, i));
                    return tokens;
                }

                int start = i;
                char c = text[i];
                MdxTokenKind kind;
                // "[Date].&[2020]" gives a Name, a '.' and a Name. Key parts written back to back,
                // "&[2020]&[1]", form one Name. Two bracketed names written next to each other
                // with no '&', as in "[A][B]", remain two tokens.
                if (c == '[' || (c == '&' && i + 1 < text.Length && text[i + 1] == '['))
                {
                    // A key may be followed at once by more keys: &[2020]&[1] is one name part.
                    do
                    {
                        if (text[i] == '&')
                            i++;
                        i = SkipBracket(text, i);
                    }
                    while (i + 1 < text.Length && text[i] == '&' && text[i + 1] == '[');
                    kind = MdxTokenKind.Name;
                }
                else if (c == '"' || c == '\'')
                {
                    // "'it''s'" is one String token, because SkipString reads the doubled quote as
                    // part of the text.
                    i = SkipString(text, i);
                    kind = MdxTokenKind.String;
                }
                else if (char.IsDigit(c))
                {
                    // Only a digit starts a number, so ".5" reads as the '.' symbol followed by
                    // the number 5.
                    i = SkipNumber(text, i);
                    kind = MdxTokenKind.Number;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    // After the first letter or '_', '$' is also allowed in a word.
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$'))
                        i++;
                    kind = MdxTokenKind.Identifier;
                }
                else if (i + 1 < text.Length && Array.IndexOf(TwoCharSymbols, text.Substring(i, 2)) >= 0)
                {
                    i += 2;
                    kind = MdxTokenKind.Symbol;
                }
                else if (OneCharSymbols.IndexOf(c) >= 0)
                {
                    i++;
                    kind = MdxTokenKind.Symbol;
                }
                else
                {
                    throw MdxParser.Error(text, i, string.Format("unexpected character '{0}'", c));
                }

                // The token text is the raw slice, with brackets, ']]' pairs and quotes kept as
                // written, so the generator can print it unchanged.
                tokens.Add(new MdxToken(kind, text.Substring(start, i - start), start));
            }
        }

        private static int SkipBlanks(string text, int i)
        {
            while (i < text.Length)
            {
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                }
                else if (text.Length > i + 1 && text[i] == '/' && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    if (end < 0)
                        throw MdxParser.Error(text, i, "unclosed comment");
                    i = end + 2;
                }
                else if (text.Length > i + 1 && ((text[i] == '/' && text[i + 1] == '/') || (text[i] == '-' && text[i + 1] == '-')))
                {
                    while (i < text.Length && text[i] != '\n')
                        i++;
                }
                else
                {
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Skips [...] from its opening bracket; ]] inside stands for one ].
        /// </summary>
        private static int SkipBracket(string text, int i)
        {
            int start = i;
            i++;
            while (true)
            {
                // The fault is reported at the opening '[', not at the end of the text.
                if (i >= text.Length)
                    throw MdxParser.Error(text, start, "unclosed '['");
                if (text[i] == ']')
                {
                    // "[a]]b]" is read as one name: the doubled ']' is skipped, and the scan ends
                    // after the last ']'.
                    if (i + 1 < text.Length && text[i + 1] == ']')
                    {
                        i += 2;
                        continue;
                    }
                    return i + 1;
                }
                i++;
            }
        }

        /// <summary>
        /// Skips a string from its opening quote; a doubled quote inside stands for one.
        /// </summary>
        private static int SkipString(string text, int i)
        {
            int start = i;
            char quote = text[i];
            i++;
            while (true)
            {
                if (i >= text.Length)
                    throw MdxParser.Error(text, start, "unclosed string");
                if (text[i] == quote)
                {
                    if (i + 1 < text.Length && text[i + 1] == quote)
                    {
                        i += 2;
                        continue;
                    }
                    return i + 1;
                }
                i++;
            }
        }

        /// <summary>
        /// Skips 12, 1.5 or 1E-05 (the forms double.ToString gives).
        /// </summary>
        private static int SkipNumber(string text, int i)
        {
            while (i < text.Length && char.IsDigit(text[i]))
                i++;
            // A '.' counts as a decimal point only when a digit follows it. So "3.Children" stays
            // the Number "3", then '.', then a word.
            if (i + 1 < text.Length && text[i] == '.' && char.IsDigit(text[i + 1]))
            {
                i++;
                while (i < text.Length && char.IsDigit(text[i]))
                    i++;
            }
            if (i < text.Length && (text[i] == 'E' || text[i] == 'e'))
            {
                int j = i + 1;
                if (j < text.Length && (text[j] == '+' || text[j] == '-'))
                    j++;
                // The exponent counts only when digits follow it. "1E-05" is one token, but in
                // "2E" the number is "2" and "E" becomes an Identifier.
                if (j < text.Length && char.IsDigit(text[j]))
                {
                    i = j;
                    while (i < text.Length && char.IsDigit(text[i]))
                        i++;
                }
            }
            return i;
        }
    }
}
