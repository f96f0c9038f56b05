// Part of the stand-in OLAP server behind the ADOMD.NET stand-in: reads the MDX that the server takes.
//   [WITH MEMBER name AS value [, property = value …] | SET name AS set …]
//   SELECT [[NON EMPTY] set [DIMENSION PROPERTIES name, …] ON n|COLUMNS|ROWS|PAGES, …]
//       FROM cube|(SELECT …) [WHERE set] [CELL PROPERTIES name, …]
//   DRILLTHROUGH [MAXROWS n] SELECT …
//   UPDATE [CUBE] cube SET tuple = number [allocation], …
//   BEGIN|COMMIT|ROLLBACK TRAN[SACTION]
// A set is a unique name (a level's or member's may go on with .Hierarchy, a hierarchy's with .Levels(n)), with
// .Members, .AllMembers, .Children, .CurrentMember or .DefaultMember after it or not, member:member, {set, …},
// (set, …), CrossJoin(set, …), set * set, set - set, set + set, or a call of Hierarchize, DrillDownMember, Descendants,
// Order, Extract, Generate, Ascendants, StripCalculatedMembers, Iif, Subset, Head, Tail, Except, Union, Intersect,
// Filter, TopCount, TopPercent, TopSum, BottomCount, BottomPercent or BottomSum; .Item(n) after a set is its nth tuple,
// .Children after a function or a call (h.CurrentMember.Children) the children of its member. A value is a number, a
// "string", a member or tuple, Count(set) or set.Count, a call of Iif, Round, Aggregate, Rank, InStr, Left, Right or
// IsEmpty, member.Properties("name") or member.MEMBER_CAPTION (a hierarchy's name stands for its current member
// there), or values joined by * /, + -, comparisons (= <> < > <= >=), NOT, AND and OR. After [Measures]., a name may
// go without brackets. Any other function, and any other statement, is answered with an AdomdErrorResponseException
// naming it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.AnalysisServices.AdomdClient
{
    internal sealed class MdxReader
    {
        private static readonly string[] SetFunctions = { "MEMBERS", "ALLMEMBERS", "CHILDREN", "CURRENTMEMBER", "DEFAULTMEMBER" };
        private static readonly string[] AxisNames = { "COLUMNS", "ROWS", "PAGES", "SECTIONS", "CHAPTERS" };
        // The set functions, with the places of their arguments that are values (the others are sets).
        private static readonly Dictionary<string, int[]> CallFunctions = new Dictionary<string, int[]>
        {
            { "HIERARCHIZE", new int[0] }, { "DRILLDOWNMEMBER", new int[0] }, { "DESCENDANTS", new int[0] }, { "ORDER", new[] { 1 } },
            { "EXTRACT", new int[0] }, { "GENERATE", new int[0] }, { "ASCENDANTS", new int[0] }, { "STRIPCALCULATEDMEMBERS", new int[0] },
            { "IIF", new[] { 0 } }, { "SUBSET", new[] { 1, 2 } }, { "HEAD", new[] { 1 } }, { "TAIL", new[] { 1 } }, { "EXCEPT", new int[0] }, { "UNION", new int[0] },
            { "INTERSECT", new int[0] }, { "FILTER", new[] { 1 } }, { "TOPCOUNT", new[] { 1, 2 } }, { "TOPPERCENT", new[] { 1, 2 } },
            { "TOPSUM", new[] { 1, 2 } }, { "BOTTOMCOUNT", new[] { 1, 2 } }, { "BOTTOMPERCENT", new[] { 1, 2 } }, { "BOTTOMSUM", new[] { 1, 2 } }
        };
        // The value functions, with the places of their arguments that are sets (the others are values).
        private static readonly Dictionary<string, int[]> ValueFunctions = new Dictionary<string, int[]>
        {
            { "COUNT", new[] { 0 } }, { "IIF", new int[0] }, { "ROUND", new int[0] }, { "AGGREGATE", new[] { 0 } },
            { "RANK", new[] { 0, 1 } }, { "INSTR", new int[0] }, { "LEFT", new int[0] }, { "RIGHT", new int[0] }, { "ISEMPTY", new int[0] }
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
                        var name = ReadName(false).UniqueName;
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
            var member = new MdxCalculatedMember { Name = ReadName(false) };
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
                    axis.DimensionProperties.Add(ReadName(false));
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
                if (!CallFunctions.ContainsKey(function))
                    throw Unsupported(function);
                return ReadPostfix(ReadArguments(function, place => !CallFunctions[function].Contains(place)), false);
            }
            var name = ReadName(false);
            return Skip(":") ? new MdxExpression(":", new List<MdxExpression> { name, ReadName(false) }) : name;
        }

        /// <summary>
        /// A call: the first argument if given, then those after the "(", each a set where isSet says so (by its place),
        /// else a value; null for one left out.
        /// </summary>
        private MdxExpression ReadArguments(string function, Func<int, bool> isSet, MdxExpression first = null)
        {
            var arguments = first == null ? new List<MdxExpression>() : new List<MdxExpression> { first };
            do
                arguments.Add(IsSymbol(",") || IsSymbol(")") ? null : isSet(arguments.Count) ? ReadSet() : ReadValue());
            while (Skip(","));
            Expect(")");
            return new MdxExpression(function, arguments);
        }

        /// <summary>Reads a value, such as the MDX of a KPI's part.</summary>
        public static MdxExpression ReadValue(string text)
        {
            var reader = new MdxReader(text);
            var value = reader.ReadValue();
            reader.ExpectEnd();
            return value;
        }

        /// <summary>A value: conditions joined by OR, conditions by AND.</summary>
        private MdxExpression ReadValue()
        {
            return ReadJoined(() => ReadJoined(ReadNegation, "AND"), "OR");
        }

        /// <summary>NOT and a condition: a call of NOT on it; else a comparison.</summary>
        private MdxExpression ReadNegation()
        {
            return Skip("NOT") ? new MdxExpression("NOT", new List<MdxExpression> { ReadNegation() }) : ReadComparison();
        }

        /// <summary>A sum, or two sums compared: a call of the comparison on them.</summary>
        private MdxExpression ReadComparison()
        {
            var left = ReadSum();
            var comparison = string.Empty;
            while (IsSymbol("=") || IsSymbol("<") || IsSymbol(">"))
                comparison += _tokens[_next++].Text;
            if (comparison.Length == 0)
                return left;
            if (!Comparisons.Contains(comparison))
                throw Unexpected();
            return new MdxExpression(comparison, new List<MdxExpression> { left, ReadSum() });
        }

        /// <summary>Terms joined by + and -, factors by * and /.</summary>
        private MdxExpression ReadSum()
        {
            return ReadJoined(() => ReadJoined(ReadValueFactor, "*", "/"), "+", "-");
        }

        /// <summary>What read gives, joined by the operators from the left: calls of the operators (in upper case).</summary>
        private MdxExpression ReadJoined(Func<MdxExpression> read, params string[] operators)
        {
            var value = read();
            while (operators.Any(o => IsWord(o) || IsSymbol(o)))
                value = new MdxExpression(_tokens[_next++].Text.ToUpperInvariant(), new List<MdxExpression> { value, read() });
            return value;
        }

        /// <summary>A factor: a number, a string, -factor, (value, …), a call of a value or set function, or a name.</summary>
        private MdxExpression ReadValueFactor()
        {
            if (Peek.Kind == MdxToken.Number)
                return new MdxExpression(ReadNumber());
            if (Peek.Kind == MdxToken.String)
                return new MdxExpression(_tokens[_next++].Text);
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
            if (Peek.Kind == MdxToken.Word && _tokens[_next + 1].Text == "(")
            {
                // A value function's call, else a set function's (which names a member or tuple).
                var function = Peek.Text.ToUpperInvariant();
                if (!ValueFunctions.ContainsKey(function))
                    return ReadTerm();
                _next += 2;
                return ReadArguments(function, place => ValueFunctions[function].Contains(place));
            }
            return ReadName(true);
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
        /// A name's parts after the first are [names] or &amp;[keys] (after [Measures], a plain word too); another plain
        /// word after a dot is a function, of which only Hierarchy (after a level's or member's name), Levels(n) and
        /// Members, AllMembers, Children and CurrentMember (at the end) are taken, then what ReadPostfix takes.
        /// </summary>
        private MdxExpression ReadName(bool value)
        {
            if (Peek.Kind != MdxToken.Word && Peek.Kind != MdxToken.Name)
                throw Unexpected();
            var parts = new List<string> { SampleHierarchy.Bracket(_tokens[_next++].Text) };
            string function = null;
            int? levelNumber = null;
            var ofHierarchy = false;
            while (function == null && IsSymbol(".") && !IsPostfix(_next + 1))
            {
                _next++;
                var token = _tokens[_next++];
                if (levelNumber == null && token.Kind == MdxToken.Word && token.Text.ToUpperInvariant() == "LEVELS" && Skip("("))
                {
                    levelNumber = (int)ReadNumber();
                    Expect(")");
                }
                else if (levelNumber == null && !ofHierarchy && token.Kind == MdxToken.Word && token.Text.ToUpperInvariant() == "HIERARCHY" && Peek.Text != "(")
                    ofHierarchy = true;
                else if (token.Kind == MdxToken.Name)
                    parts.Add(SampleHierarchy.Bracket(token.Text));
                else if (token.Kind == MdxToken.Key)
                    parts.Add("&" + SampleHierarchy.Bracket(token.Text));
                else if (token.Kind == MdxToken.Word && SetFunctions.Contains(token.Text.ToUpperInvariant()) && Peek.Text != "(")
                    function = token.Text.ToUpperInvariant();
                else if (token.Kind == MdxToken.Word && Peek.Text != "("
                    && parts.Count == 1 && string.Equals(parts[0], "[Measures]", StringComparison.OrdinalIgnoreCase))
                    parts.Add(SampleHierarchy.Bracket(token.Text));
                else if (token.Kind == MdxToken.Word)
                    throw Unsupported(token.Text);
                else
                {
                    _next--;
                    throw Unexpected();
                }
            }
            return ReadPostfix(new MdxExpression(parts, function) { LevelNumber = levelNumber, OfHierarchy = ofHierarchy }, value);
        }

        /// <summary>
        /// What follows a name or a call: .Item(n) makes it a call of ITEM, .Children one of CHILDREN, .Count one of COUNT;
        /// in a value, .Properties("name") one of PROPERTIES and .MEMBER_CAPTION one of MEMBER_CAPTION.
        /// </summary>
        private MdxExpression ReadPostfix(MdxExpression term, bool value)
        {
            for (; IsSymbol(".") && _tokens[_next + 1].Kind == MdxToken.Word && _tokens[_next + 1].Text.ToUpperInvariant() == "CHILDREN"; _next += 2)
                term = new MdxExpression("CHILDREN", new List<MdxExpression> { term });
            while (IsSymbol(".") && IsPostfix(_next + 1))
            {
                var word = _tokens[_next + 1].Text.ToUpperInvariant();
                if (!value && (word == "PROPERTIES" || word == "MEMBER_CAPTION"))
                    break;
                _next += 2;
                if (word == "COUNT" || word == "MEMBER_CAPTION")
                    return new MdxExpression(word, new List<MdxExpression> { term });
                Expect("(");
                term = ReadArguments(word, place => false, term);
            }
            if (IsSymbol(".") && _tokens[_next + 1].Kind == MdxToken.Word)
                throw Unsupported(_tokens[_next + 1].Text);
            return term;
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

        /// <summary>Whether the token is a word that ReadPostfix takes: Count and MEMBER_CAPTION, or Item and Properties before "(".</summary>
        private bool IsPostfix(int index)
        {
            if (_tokens[index].Kind != MdxToken.Word)
                return false;
            var word = _tokens[index].Text.ToUpperInvariant();
            var call = _tokens[index + 1].Text == "(";
            return (!call && (word == "COUNT" || word == "MEMBER_CAPTION")) || (call && (word == "ITEM" || word == "PROPERTIES"));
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
