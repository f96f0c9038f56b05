// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: reads the MDX that the server takes.
//   [WITH MEMBER name AS value [, property = value …] | SET name AS set …]
//   SELECT [[NON EMPTY] set [DIMENSION PROPERTIES name, …] ON n|COLUMNS|ROWS|PAGES, …]
//       FROM cube|(SELECT …) [WHERE set] [CELL PROPERTIES name, …]
//   DRILLTHROUGH [MAXROWS n] SELECT …
//   UPDATE [CUBE] cube SET tuple = number [allocation], …
//   BEGIN|COMMIT|ROLLBACK TRAN[SACTION]
// A set is a unique name (a hierarchy's may go on with .Levels(n)), with .Members, .AllMembers, .Children or
// .CurrentMember after it or not, {set, …}, (set, …), CrossJoin(set, …), set * set, set - set, set + set, or a call of
// Hierarchize, DrillDownMember, Descendants, Order (whose key may be hierarchy.CurrentMember.Properties("name"[,
// TYPED])), Extract, Generate, Ascendants, StripCalculatedMembers or Iif(condition, set, set). A value (of a calculated
// member) is a number, a member or tuple, Count(set) or set.Count, or values joined by + - * /; a condition is two values
// compared by = <> < > <= >=. Any other function, and any other statement, is answered with an
// AdomdErrorResponseException naming it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxReader
    {
        private static readonly string[] SetFunctions = { "MEMBERS", "ALLMEMBERS", "CHILDREN", "CURRENTMEMBER" };
        private static readonly string[] AxisNames = { "COLUMNS", "ROWS", "PAGES", "SECTIONS", "CHAPTERS" };
        private static readonly string[] CallFunctions =
        {
            "HIERARCHIZE", "DRILLDOWNMEMBER", "DESCENDANTS", "ORDER", "EXTRACT", "GENERATE", "ASCENDANTS", "STRIPCALCULATEDMEMBERS", "IIF"
        };
        private static readonly string[] Comparisons = { "=", "<>", "<", ">", "<=", ">=" };

        private readonly List<MdxToken> _tokens;
        private int _next;

        private MdxReader(string text)
        {
            _tokens = Tokenize(text ?? string.Empty);
        }

        private MdxToken Peek
        {
            get { return _tokens[_next]; }
        }

        public static MdxStatement ReadStatement(string text)
        {
            var reader = new MdxReader(text);
            var statement = reader.ReadStatement();
            reader.Skip(";");
            reader.ExpectEnd();
            return statement;
        }

        /// <summary>Reads the expression of a named set.</summary>
        public static MdxExpression ReadSet(string text)
        {
            var reader = new MdxReader(text);
            var set = reader.ReadSet();
            reader.ExpectEnd();
            return set;
        }

        public static AdomdErrorResponseException Error(string format, params object[] args)
        {
            return new AdomdErrorResponseException(string.Format(format, args));
        }

        private static AdomdErrorResponseException Unsupported(string function)
        {
            return Error("The {0} function is not supported by the stand-in OLAP server.", function.ToUpperInvariant());
        }

        private MdxStatement ReadStatement()
        {
            if (IsWord("SELECT") || IsWord("WITH"))
                return new MdxStatement { Kind = "SELECT", Select = ReadSelect() };
            if (Skip("DRILLTHROUGH"))
            {
                int? maxRows = null;
                if (Skip("MAXROWS"))
                    maxRows = (int)ReadNumber();
                return new MdxStatement { Kind = "DRILLTHROUGH", MaxRows = maxRows, Select = ReadSelect() };
            }
            if (Skip("UPDATE"))
                return ReadUpdate();
            foreach (var kind in new[] { "BEGIN", "COMMIT", "ROLLBACK" })
            {
                if (Skip(kind))
                {
                    if (!Skip("TRANSACTION"))
                        Expect("TRAN");
                    return new MdxStatement { Kind = kind };
                }
            }
            if (Peek.Kind == MdxToken.Word)
                throw Error("The {0} statement is not supported by the stand-in OLAP server.", Peek.Text.ToUpperInvariant());
            throw Unexpected();
        }

        private MdxSelect ReadSelect()
        {
            var select = new MdxSelect { Axes = new List<MdxAxis>() };
            if (Skip("WITH"))
            {
                select.CalculatedMembers = new List<MdxCalculatedMember>();
                select.NamedSets = new Dictionary<string, MdxExpression>(StringComparer.OrdinalIgnoreCase);
                do
                {
                    if (Skip("SET"))
                    {
                        var name = ReadName().UniqueName;
                        Expect("AS");
                        select.NamedSets[name] = ReadSet();
                    }
                    else
                        select.CalculatedMembers.Add(ReadCalculatedMember());
                }
                while (IsWord("MEMBER") || IsWord("SET"));
            }
            Expect("SELECT");
            if (!IsWord("FROM"))
            {
                do
                    select.Axes.Add(ReadAxis());
                while (Skip(","));
            }
            Expect("FROM");
            if (Skip("("))
            {
                select.SubSelect = ReadSelect();
                Expect(")");
            }
            else
                select.CubeName = ReadCubeName();
            if (Skip("WHERE"))
                select.Where = ReadSet();
            if (Skip("CELL"))
            {
                Expect("PROPERTIES");
                select.CellProperties = new List<string>();
                do
                {
                    if (Peek.Kind != MdxToken.Word)
                        throw Unexpected();
                    select.CellProperties.Add(_tokens[_next++].Text.ToUpperInvariant());
                }
                while (Skip(","));
            }
            return select;
        }

        private MdxCalculatedMember ReadCalculatedMember()
        {
            Expect("MEMBER");
            var member = new MdxCalculatedMember { Name = ReadName() };
            Expect("AS");
            member.Value = ReadValue();
            while (Skip(","))
            {
                if (Peek.Kind != MdxToken.Word)
                    throw Unexpected();
                var property = _tokens[_next++].Text.ToUpperInvariant();
                Expect("=");
                if (property == "FORMAT_STRING" && Peek.Kind == MdxToken.String)
                {
                    member.FormatString = _tokens[_next++].Text;
                    continue;
                }
                // Other properties (colours, NON_EMPTY_BEHAVIOR, SOLVE_ORDER…) change no value here: passed over.
                for (var depth = 0; Peek.Kind != MdxToken.End && (depth > 0 || !(IsSymbol(",") || IsWord("MEMBER") || IsWord("SET") || IsWord("SELECT"))); _next++)
                    depth += IsSymbol("(") || IsSymbol("{") ? 1 : IsSymbol(")") || IsSymbol("}") ? -1 : 0;
            }
            return member;
        }

        private MdxAxis ReadAxis()
        {
            var axis = new MdxAxis { DimensionProperties = new List<MdxExpression>() };
            if (Skip("NON"))
            {
                Expect("EMPTY");
                axis.NonEmpty = true;
            }
            axis.Set = ReadSet();
            if (Skip("DIMENSION"))
            {
                Expect("PROPERTIES");
                do
                    axis.DimensionProperties.Add(ReadName());
                while (Skip(","));
            }
            Expect("ON");
            if (Peek.Kind == MdxToken.Number)
                axis.Ordinal = (int)ReadNumber();
            else
            {
                axis.Ordinal = Array.FindIndex(AxisNames, name => IsWord(name));
                if (axis.Ordinal < 0)
                    throw Unexpected();
                _next++;
            }
            return axis;
        }

        private MdxStatement ReadUpdate()
        {
            Skip("CUBE");
            var statement = new MdxStatement
            {
                Kind = "UPDATE",
                CubeName = ReadCubeName(),
                Assignments = new List<KeyValuePair<MdxExpression, double>>()
            };
            Expect("SET");
            do
            {
                var tuple = ReadSet();
                Expect("=");
                var negative = Skip("-");
                var value = ReadNumber();
                statement.Assignments.Add(new KeyValuePair<MdxExpression, double>(tuple, negative ? -value : value));

                // The allocation (USE_EQUAL_ALLOCATION … [BY weight]) decides how a value is spread below a tuple; the
                // stand-in writes leaf cells only, so it is passed over.
                var depth = 0;
                while (Peek.Kind != MdxToken.End && !(depth == 0 && (IsSymbol(",") || IsSymbol(";"))))
                {
                    if (IsSymbol("(") || IsSymbol("{"))
                        depth++;
                    else if (IsSymbol(")") || IsSymbol("}"))
                        depth--;
                    _next++;
                }
            }
            while (Skip(","));
            return statement;
        }

        private MdxExpression ReadSet()
        {
            var set = ReadProduct();
            while (IsSymbol("-") || IsSymbol("+"))
                set = new MdxExpression(_tokens[_next++].Text, new List<MdxExpression> { set, ReadProduct() });
            return set;
        }

        private MdxExpression ReadProduct()
        {
            var first = ReadTerm();
            if (!IsSymbol("*"))
                return first;
            var items = new List<MdxExpression> { first };
            while (Skip("*"))
                items.Add(ReadTerm());
            return new MdxExpression(false, items);
        }

        private MdxExpression ReadTerm()
        {
            if (Skip("{"))
            {
                var items = IsSymbol("}") ? new List<MdxExpression>() : ReadList();
                Expect("}");
                return new MdxExpression(true, items);
            }
            if (Skip("("))
            {
                var items = ReadList();
                Expect(")");
                return items.Count == 1 ? items[0] : new MdxExpression(false, items);
            }
            if (Peek.Kind == MdxToken.Word && _tokens[_next + 1].Text == "(")
            {
                var function = _tokens[_next++].Text.ToUpperInvariant();
                Expect("(");
                if (function == "CROSSJOIN")
                {
                    var items = ReadList();
                    Expect(")");
                    return new MdxExpression(false, items);
                }
                if (!CallFunctions.Contains(function))
                    throw Unsupported(function);
                var arguments = new List<MdxExpression>();
                if (function == "IIF")
                {
                    arguments.Add(ReadCondition());
                    Expect(",");
                }
                do
                    arguments.Add(IsSymbol(",") || IsSymbol(")") ? null : ReadSet());
                while (Skip(","));
                Expect(")");
                return new MdxExpression(function, arguments);
            }
            return ReadName();
        }

        /// <summary>Two values compared: a call of the comparison on them.</summary>
        private MdxExpression ReadCondition()
        {
            var left = ReadValue();
            var comparison = string.Empty;
            while (IsSymbol("=") || IsSymbol("<") || IsSymbol(">"))
                comparison += _tokens[_next++].Text;
            if (!Comparisons.Contains(comparison))
                throw Unexpected();
            return new MdxExpression(comparison, new List<MdxExpression> { left, ReadValue() });
        }

        /// <summary>A value: terms joined by + and -, factors by * and /; a factor is a number, a name, Count(set) or (value, …).</summary>
        private MdxExpression ReadValue()
        {
            var value = ReadValueTerm();
            while (IsSymbol("+") || IsSymbol("-"))
                value = new MdxExpression(_tokens[_next++].Text, new List<MdxExpression> { value, ReadValueTerm() });
            return value;
        }

        private MdxExpression ReadValueTerm()
        {
            var value = ReadValueFactor();
            while (IsSymbol("*") || IsSymbol("/"))
                value = new MdxExpression(_tokens[_next++].Text, new List<MdxExpression> { value, ReadValueFactor() });
            return value;
        }

        private MdxExpression ReadValueFactor()
        {
            if (Peek.Kind == MdxToken.Number)
                return new MdxExpression(ReadNumber());
            if (Skip("-"))
                return new MdxExpression("-", new List<MdxExpression> { new MdxExpression(0), ReadValueFactor() });
            if (Skip("("))
            {
                var items = new List<MdxExpression>();
                do
                    items.Add(ReadValue());
                while (Skip(","));
                Expect(")");
                return items.Count == 1 ? items[0] : new MdxExpression(false, items);
            }
            if (IsWord("COUNT") && _tokens[_next + 1].Text == "(")
            {
                _next += 2;
                var set = ReadSet();
                Expect(")");
                return new MdxExpression("COUNT", new List<MdxExpression> { set });
            }
            if (Peek.Kind == MdxToken.Word && _tokens[_next + 1].Text == "(")
                throw Unsupported(Peek.Text);
            return ReadName();
        }

        private List<MdxExpression> ReadList()
        {
            var items = new List<MdxExpression>();
            do
                items.Add(ReadSet());
            while (Skip(","));
            return items;
        }

        /// <summary>
        /// A name's parts after the first are [names] or &amp;[keys]; a plain word after a dot is a function, of which
        /// only Levels(n) and Members, AllMembers, Children and CurrentMember (at the end) are taken; .Count after it makes
        /// the name a call of COUNT, .Properties("name"[, TYPED]) after .CurrentMember a call of PROPERTIES (an Order key).
        /// </summary>
        private MdxExpression ReadName()
        {
            if (Peek.Kind != MdxToken.Word && Peek.Kind != MdxToken.Name)
                throw Unexpected();
            var parts = new List<string> { SampleHierarchy.Bracket(_tokens[_next++].Text) };
            string function = null;
            int? levelNumber = null;
            while (function == null && IsSymbol(".") && !IsCount(_next + 1))
            {
                _next++;
                var token = _tokens[_next++];
                if (levelNumber == null && token.Kind == MdxToken.Word && token.Text.ToUpperInvariant() == "LEVELS" && Skip("("))
                {
                    levelNumber = (int)ReadNumber();
                    Expect(")");
                }
                else if (token.Kind == MdxToken.Name)
                    parts.Add(SampleHierarchy.Bracket(token.Text));
                else if (token.Kind == MdxToken.Key)
                    parts.Add("&" + SampleHierarchy.Bracket(token.Text));
                else if (token.Kind == MdxToken.Word && SetFunctions.Contains(token.Text.ToUpperInvariant()) && Peek.Text != "(")
                    function = token.Text.ToUpperInvariant();
                else if (token.Kind == MdxToken.Word)
                    throw Unsupported(token.Text);
                else
                {
                    _next--;
                    throw Unexpected();
                }
            }
            var name = new MdxExpression(parts, function) { LevelNumber = levelNumber };
            if (function == "CURRENTMEMBER" && IsSymbol(".") && string.Equals(_tokens[_next + 1].Text, "PROPERTIES", StringComparison.OrdinalIgnoreCase)
                && _tokens[_next + 2].Text == "(" && _tokens[_next + 3].Kind == MdxToken.String)
            {
                var property = new MdxExpression(new List<string> { _tokens[_next + 3].Text }, null);
                _next += 4;
                if (Skip(","))
                    Expect("TYPED");
                Expect(")");
                return new MdxExpression("PROPERTIES", new List<MdxExpression> { name, property });
            }
            if (IsSymbol(".") && IsCount(_next + 1))
            {
                _next += 2;
                return new MdxExpression("COUNT", new List<MdxExpression> { name });
            }
            if (IsSymbol(".") && _tokens[_next + 1].Kind == MdxToken.Word)
                throw Unsupported(_tokens[_next + 1].Text);
            return name;
        }

        private string ReadCubeName()
        {
            if (Peek.Kind != MdxToken.Word && Peek.Kind != MdxToken.Name)
                throw Unexpected();
            return _tokens[_next++].Text;
        }

        private double ReadNumber()
        {
            if (Peek.Kind != MdxToken.Number)
                throw Unexpected();
            return double.Parse(_tokens[_next++].Text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private bool IsWord(string word)
        {
            return Peek.Kind == MdxToken.Word && string.Equals(Peek.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsCount(int index)
        {
            return _tokens[index].Kind == MdxToken.Word && string.Equals(_tokens[index].Text, "COUNT", StringComparison.OrdinalIgnoreCase)
                && _tokens[index + 1].Text != "(";
        }

        private bool IsSymbol(string symbol)
        {
            return Peek.Kind == MdxToken.Symbol && Peek.Text == symbol;
        }

        private bool Skip(string wordOrSymbol)
        {
            if (!IsWord(wordOrSymbol) && !IsSymbol(wordOrSymbol))
                return false;
            _next++;
            return true;
        }

        private void Expect(string wordOrSymbol)
        {
            if (!Skip(wordOrSymbol))
                throw Unexpected();
        }

        private void ExpectEnd()
        {
            if (Peek.Kind != MdxToken.End)
                throw Unexpected();
        }

        private AdomdErrorResponseException Unexpected()
        {
            return Peek.Kind == MdxToken.End
                ? Error("Parser: the statement ends too early.")
                : Error("Parser: the syntax for '{0}' at position {1} is incorrect.", Peek.Text, Peek.Position);
        }

        private static List<MdxToken> Tokenize(string text)
        {
            var tokens = new List<MdxToken>();
            var i = 0;
            while (true)
            {
                while (i < text.Length)
                {
                    if (char.IsWhiteSpace(text[i]))
                        i++;
                    else if (string.CompareOrdinal(text, i, "--", 0, 2) == 0 || string.CompareOrdinal(text, i, "//", 0, 2) == 0)
                        i = text.IndexOf('\n', i) < 0 ? text.Length : text.IndexOf('\n', i);
                    else if (string.CompareOrdinal(text, i, "/*", 0, 2) == 0)
                        i = text.IndexOf("*/", i + 2, StringComparison.Ordinal) < 0 ? text.Length : text.IndexOf("*/", i + 2, StringComparison.Ordinal) + 2;
                    else
                        break;
                }
                if (i >= text.Length)
                {
                    // Two end tokens, so that a look one past the end stays in the list.
                    tokens.Add(new MdxToken(MdxToken.End, string.Empty, i));
                    tokens.Add(new MdxToken(MdxToken.End, string.Empty, i));
                    return tokens;
                }

                var start = i;
                var c = text[i];
                if (c == '"' || c == '\'')
                {
                    var value = new StringBuilder();
                    for (i++; i < text.Length && (text[i] != c || (i + 1 < text.Length && text[i + 1] == c)); i += text[i] == c ? 2 : 1)
                        value.Append(text[i]);
                    if (i++ >= text.Length)
                        throw Error("Parser: the string at position {0} is not closed.", start);
                    tokens.Add(new MdxToken(MdxToken.String, value.ToString(), start));
                }
                else if (c == '[' || (c == '&' && i + 1 < text.Length && text[i + 1] == '['))
                {
                    var kind = c == '&' ? MdxToken.Key : MdxToken.Name;
                    i += c == '&' ? 2 : 1;
                    var name = new StringBuilder();
                    while (true)
                    {
                        if (i >= text.Length)
                            throw Error("Parser: the name in brackets at position {0} is not closed.", start);
                        if (text[i] == ']' && (i + 1 >= text.Length || text[i + 1] != ']'))
                            break;
                        name.Append(text[i]);
                        i += text[i] == ']' ? 2 : 1;
                    }
                    i++;
                    tokens.Add(new MdxToken(kind, name.ToString(), start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                        i++;
                    tokens.Add(new MdxToken(MdxToken.Word, text.Substring(start, i - start), start));
                }
                else if (char.IsDigit(c))
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                        i++;
                    tokens.Add(new MdxToken(MdxToken.Number, text.Substring(start, i - start), start));
                }
                else
                {
                    i++;
                    tokens.Add(new MdxToken(MdxToken.Symbol, c.ToString(), start));
                }
            }
        }
    }
}
