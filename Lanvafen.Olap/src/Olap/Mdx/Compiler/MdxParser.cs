/*
 * Turns MDX text into the Mdx* node tree. The constructor tokenizes the whole text at once, and
 * the parser then walks that list with one cursor, _index. Each Parse* method consumes its tokens
 * and stops on the first token it cannot use, which the caller then examines. Parse chooses
 * between a statement and an expression by the first word, then requires the End token after an
 * optional ';'. The expression methods form a precedence ladder from OR/XOR down to primaries, and
 * each level reads its operands through the next tighter level, so looser operators end up nearer
 * the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvafen.Olap.Mdx.Compiler
{
    /// <summary>
    /// A recursive-descent parser of MDX SELECT statements and expressions into the Mdx* object model.
    /// </summary>
    internal class MdxParser
    {
        /// <summary>
        /// Words that end an expression (clause keywords) and so cannot stand as a plain name.
        /// </summary>
        private static readonly HashSet<string> Reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "WITH", "MEMBER", "SET", "AS", "ON", "NON", "DIMENSION", "PROPERTIES",
            "CELL", "AND", "OR", "XOR", "NOT", "IS"
        };

        /// <summary>
        /// The two-character forms arrive as single tokens because the tokenizer tries &lt;&gt;,
        /// &lt;= and &gt;= before one-character symbols, so "&lt;=" is never split into "&lt;" and
        /// "=".
        /// </summary>
        private static readonly string[] ComparisonSymbols = { "=", "<>", "<", "<=", ">", ">=" };

        private readonly string _text;
        private readonly List<MdxToken> _tokens;
        /// <summary>
        /// Cursor into _tokens. The End token that closes the list is never consumed by any step,
        /// so Current always stays within the list.
        /// </summary>
        private int _index;

        private MdxParser(string text)
        {
            _text = text;
            // The whole text is tokenized before parsing starts, so a lexical fault such as an
            // unclosed string throws here, before any grammar check.
            _tokens = MdxTokenizer.Tokenize(text);
        }

        /// <summary>
        /// Parses a SELECT statement (text that starts with SELECT or WITH) or else a single
        /// expression. A trailing ';' is allowed.
        /// </summary>
        public static MdxObject Parse(string text)
        {
            // Null is read as empty text. That gives only the End token, and ParsePrimary then
            // throws "expected an expression but found the end of the query".
            var parser = new MdxParser(text ?? string.Empty);
            MdxObject result = parser.IsKeyword("SELECT") || parser.IsKeyword("WITH")
                ? (MdxObject)parser.ParseSelect()
                : parser.ParseExpression();
            parser.AcceptSymbol(";");
            // Rejects leftover tokens. For example, "[A] [B]" parses [A], stops on [B], and fails
            // here with "expected the end of the query but found '[B]'".
            if (parser.Current.Kind != MdxTokenKind.End)
                throw parser.Unexpected("the end of the query");
            return result;
        }

        /// <summary>
        /// The exception for a fault at a position of the text, with its line and column.
        /// </summary>
        public static MdxParseException Error(string text, int position, string what)
        {
            int line = 1, column = 1;
            for (int i = 0; i < position && i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    line++;
                    column = 1;
                }
                else
                {
                    column++;
                }
            }
            return new MdxParseException(string.Format("MDX syntax error at line {0}, column {1} (position {2}): {3}.",
                line, column, position, what));
        }

        private MdxToken Current
        {
            get { return _tokens[_index]; }
        }

        private MdxToken Next
        {
            // Clamped to the last token, End, so a look-ahead at the end of the text never runs
            // past the list.
            get { return _tokens[Math.Min(_index + 1, _tokens.Count - 1)]; }
        }

        private MdxParseException Unexpected(string expected)
        {
            string found = Current.Kind == MdxTokenKind.End ? "the end of the query" : "'" + Current.Text + "'";
            return Error(_text, Current.Position, string.Format("expected {0} but found {1}", expected, found));
        }

        private bool IsKeyword(string keyword)
        {
            // Keywords match only Identifier tokens, so a bracketed [Select] is a Name and is
            // never taken as a keyword.
            return Current.Kind == MdxTokenKind.Identifier && string.Equals(Current.Text, keyword, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsSymbol(string symbol)
        {
            return Current.Kind == MdxTokenKind.Symbol && Current.Text == symbol;
        }

        private bool AcceptKeyword(string keyword)
        {
            if (!IsKeyword(keyword))
                return false;
            _index++;
            return true;
        }

        private bool AcceptSymbol(string symbol)
        {
            if (!IsSymbol(symbol))
                return false;
            _index++;
            return true;
        }

        private void ExpectKeyword(string keyword)
        {
            if (!AcceptKeyword(keyword))
                throw Unexpected(keyword);
        }

        private void ExpectSymbol(string symbol)
        {
            if (!AcceptSymbol(symbol))
                throw Unexpected("'" + symbol + "'");
        }

        private MdxSelectStatement ParseSelect()
        {
            var select = new MdxSelectStatement();
            // WITH items are read as long as the next word is MEMBER or SET. The first word that
            // is neither must be SELECT.
            if (AcceptKeyword("WITH"))
            {
                do
                {
                    select.With.Add(ParseWithItem());
                }
                while (IsKeyword("MEMBER") || IsKeyword("SET"));
            }

            ExpectKeyword("SELECT");
            // An empty axis list is allowed. "SELECT FROM [Cube]" gives a statement with no axes.
            if (!IsKeyword("FROM"))
            {
                do
                {
                    select.Axes.Add(ParseAxis());
                }
                while (AcceptSymbol(","));
            }

            // FROM may be missing in a sub-cube text; PivotEditorMdxGenerator then names the cube.
            if (AcceptKeyword("FROM"))
            {
                // Needs two tokens of look-ahead: only '(' followed by SELECT or WITH starts a
                // sub-select. Any other '(' reaches ParseName, which throws "expected a name". For
                // a sub-select, Cube stays null and CubeSpecification holds the nested statement.
                if (IsSymbol("(") && Next.Kind == MdxTokenKind.Identifier &&
                    (string.Equals(Next.Text, "SELECT", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(Next.Text, "WITH", StringComparison.OrdinalIgnoreCase)))
                {
                    _index++;
                    select.CubeSpecification = ParseSelect();
                    ExpectSymbol(")");
                }
                else
                {
                    select.Cube = ParseName();
                    // For a plain cube, both properties refer to the same node object.
                    select.CubeSpecification = select.Cube;
                }
            }

            // The clause order is fixed: WHERE, then CELL PROPERTIES. If they are reversed, the
            // WHERE is left over and fails the end check, or the ')' check of a sub-select.
            if (AcceptKeyword("WHERE"))
                select.Where = new MdxWhereClause { Expression = ParseExpression() };

            if (AcceptKeyword("CELL"))
            {
                ExpectKeyword("PROPERTIES");
                select.CellProperties.AddRange(ParseExpressionList());
            }
            return select;
        }

        private MdxWithClauseItem ParseWithItem()
        {
            MdxWithClauseItem item;
            if (AcceptKeyword("MEMBER"))
                item = new MdxWithMemberItem();
            else if (AcceptKeyword("SET"))
                item = new MdxWithSetItem();
            else
                throw Unexpected("MEMBER or SET");

            item.Name = ParseName();
            ExpectKeyword("AS");
            item.Expression = ParseExpression();

            var member = item as MdxWithMemberItem;
            // Calculation properties are read only for MEMBER items. After a SET item, a ',' ends
            // the item, and ParseSelect then fails because the ',' is not SELECT.
            while (member != null && AcceptSymbol(","))
            {
                // The property name must be a bare word. A bracketed name is rejected here.
                // Reserved words are not checked, so any word passes.
                if (Current.Kind != MdxTokenKind.Identifier)
                    throw Unexpected("a calculation property name");
                string name = Current.Text;
                _index++;
                ExpectSymbol("=");
                member.CalcProperties.Add(new MdxCalcProperty(name, ParseExpression()));
            }
            return item;
        }

        private MdxAxis ParseAxis()
        {
            bool nonEmpty = false;
            if (AcceptKeyword("NON"))
            {
                ExpectKeyword("EMPTY");
                nonEmpty = true;
            }

            // The axis is created with no name, and the name is filled in once the text after ON
            // is read. The expression stops at DIMENSION, PROPERTIES or ON because none of them is
            // an operator at any level of the ladder.
            var axis = new MdxAxis(null, ParseExpression()) { NonEmpty = nonEmpty };
            bool dimension = AcceptKeyword("DIMENSION");
            if (dimension || IsKeyword("PROPERTIES"))
            {
                ExpectKeyword("PROPERTIES");
                axis.DimensionProperties.AddRange(ParseExpressionList());
            }

            ExpectKeyword("ON");
            if (Current.Kind == MdxTokenKind.Number)
            {
                axis.Name = Current.Text;
                _index++;
            }
            else if (IsKeyword("AXIS"))
            {
                _index++;
                ExpectSymbol("(");
                if (Current.Kind != MdxTokenKind.Number)
                    throw Unexpected("an axis number");
                // Rebuilt from its parts, so "AXIS ( 2 )" is stored as "AXIS(2)" whatever the
                // spacing.
                axis.Name = "AXIS(" + Current.Text + ")";
                _index++;
                ExpectSymbol(")");
            }
            else if (Current.Kind == MdxTokenKind.Identifier && !Reserved.Contains(Current.Text))
            {
                axis.Name = Current.Text;
                _index++;
            }
            else
            {
                throw Unexpected("an axis (0, 1, COLUMNS, ROWS...)");
            }
            return axis;
        }

        /// <summary>
        /// A cube or WITH item name: a dotted path of bracketed or bare parts.
        /// </summary>
        private MdxObjectReferenceExpression ParseName()
        {
            // Only the first part is checked against Reserved. Each later part is joined together
            // with its '.' and may be any word or bracketed name. The parts are joined with no
            // spaces, so "[Model] . [Cube]" becomes "[Model].[Cube]". A '.' that is not followed
            // by a part is left unconsumed.
            if (Current.Kind != MdxTokenKind.Name && (Current.Kind != MdxTokenKind.Identifier || Reserved.Contains(Current.Text)))
                throw Unexpected("a name");
            string name = Current.Text;
            _index++;
            while (IsSymbol(".") && (Next.Kind == MdxTokenKind.Name || Next.Kind == MdxTokenKind.Identifier))
            {
                name += "." + Next.Text;
                _index += 2;
            }
            return new MdxObjectReferenceExpression(name);
        }

        private List<MdxExpression> ParseExpressionList()
        {
            var list = new List<MdxExpression>();
            // At least one expression is required. A trailing comma makes the next ParseExpression
            // throw "expected an expression".
            do
            {
                list.Add(ParseExpression());
            }
            while (AcceptSymbol(","));
            return list;
        }

        private MdxExpression ParseExpression()
        {
            var left = ParseAnd();
            // Left-associative: "a OR b XOR c" becomes ((a OR b) XOR c). The word is upper-cased,
            // so "or" is stored as "OR".
            while (IsKeyword("OR") || IsKeyword("XOR"))
            {
                string op = Current.Text.ToUpperInvariant();
                _index++;
                left = new MdxBinaryExpression(left, op, ParseAnd());
            }
            return left;
        }

        private MdxExpression ParseAnd()
        {
            var left = ParseNot();
            // AND binds tighter than OR, so "a OR b AND c" becomes a OR (b AND c).
            while (AcceptKeyword("AND"))
                left = new MdxBinaryExpression(left, "AND", ParseNot());
            return left;
        }

        private MdxExpression ParseNot()
        {
            // Recursive, so "NOT NOT x" nests. The operand is a comparison, so "NOT a = b" becomes
            // NOT (a = b).
            if (AcceptKeyword("NOT"))
                return new MdxUnaryExpression("NOT", ParseNot());
            return ParseComparison();
        }

        private MdxExpression ParseComparison()
        {
            var left = ParseAdditive();
            while ((Current.Kind == MdxTokenKind.Symbol && ComparisonSymbols.Contains(Current.Text)) || IsKeyword("IS"))
            {
                // Only IS changes case. Symbols are stored exactly as the tokenizer read them.
                string op = Current.Text.ToUpperInvariant();
                _index++;
                left = new MdxBinaryExpression(left, op, ParseAdditive());
            }
            return left;
        }

        private MdxExpression ParseAdditive()
        {
            var left = ParseMultiplicative();
            while (IsSymbol("+") || IsSymbol("-"))
            {
                string op = Current.Text;
                _index++;
                // "1 + 2 * 3" becomes +(1, *(2, 3)), because the right operand comes from the
                // multiplicative level.
                left = new MdxBinaryExpression(left, op, ParseMultiplicative());
            }
            return left;
        }

        private MdxExpression ParseMultiplicative()
        {
            var left = ParseUnary();
            while (IsSymbol("*") || IsSymbol("/"))
            {
                string op = Current.Text;
                _index++;
                left = new MdxBinaryExpression(left, op, ParseUnary());
            }
            return left;
        }

        private MdxExpression ParseUnary()
        {
            // Unary signs bind tighter than * and /, but their operand is a whole range. So "-a *
            // b" is (-a) * b, and "-a:b" is -(a:b).
            if (IsSymbol("-") || IsSymbol("+"))
            {
                string op = Current.Text;
                _index++;
                return new MdxUnaryExpression(op, ParseUnary());
            }
            return ParseRange();
        }

        private MdxExpression ParseRange()
        {
            var left = ParseAlias();
            // "[D].&[1]:[D].&[5]" becomes a ':' node whose sides are the two member references.
            while (AcceptSymbol(":"))
                left = new MdxBinaryExpression(left, ":", ParseAlias());
            return left;
        }

        /// <summary>
        /// A set alias, {set} AS [Name], binds to the operand just before it.
        /// </summary>
        private MdxExpression ParseAlias()
        {
            var left = ParsePostfix();
            // AS binds tighter than ':', and its right side is read as a postfix expression. The
            // AS of a WITH item is consumed by ParseWithItem before the item's expression starts,
            // so it never arrives here.
            while (AcceptKeyword("AS"))
                left = new MdxBinaryExpression(left, "AS", ParsePostfix());
            return left;
        }

        /// <summary>
        /// A primary followed by dotted parts. A bracketed part or key after a plain name extends
        /// the name ([Geo].[Country].&amp;[DE]); a bare word is a property (.Children, .Members) or,
        /// with brackets, a method (.Levels(0), .Properties("Key")).
        /// </summary>
        private MdxExpression ParsePostfix()
        {
            var expression = ParsePrimary();
            while (IsSymbol("."))
            {
                _index++;
                if (Current.Kind != MdxTokenKind.Name && Current.Kind != MdxTokenKind.Identifier)
                    throw Unexpected("a name or property after '.'");

                string part = Current.Text;
                var reference = expression as MdxObjectReferenceExpression;
                // A bracketed part extends the reference node in place, so "[Geo].[Country].&[DE]"
                // stays one MdxObjectReferenceExpression. Once a property node has been made, the
                // expression is no longer a reference, so later bracketed parts also become
                // properties.
                if (reference != null && Current.Kind == MdxTokenKind.Name)
                {
                    reference.UniqueName += "." + part;
                    _index++;
                    continue;
                }

                _index++;
                var property = new MdxPropertyExpression(expression, part);
                // Arguments stays null without brackets. With brackets, it is a list, which is
                // empty for "()".
                if (IsSymbol("("))
                    property.Arguments = ParseArguments();
                expression = property;
            }
            return expression;
        }

        private MdxExpression ParsePrimary()
        {
            MdxToken token = Current;
            switch (token.Kind)
            {
                case MdxTokenKind.Number:
                case MdxTokenKind.String:
                    _index++;
                    return new MdxConstantExpression(token.Text);

                case MdxTokenKind.Name:
                    _index++;
                    return new MdxObjectReferenceExpression(token.Text);

                case MdxTokenKind.Identifier:
                    // This throw is what ends an expression at a clause keyword such as FROM or
                    // WHERE, when the keyword appears where an operand is needed.
                    if (Reserved.Contains(token.Text))
                        throw Unexpected("an expression");
                    _index++;
                    if (IsSymbol("("))
                    {
                        var function = new MdxFunctionExpression(token.Text);
                        function.Arguments.AddRange(ParseArguments());
                        return function;
                    }
                    // A bare word with no '(' becomes a one-part reference, such as RECURSIVE.
                    return new MdxObjectReferenceExpression(token.Text);

                case MdxTokenKind.Symbol:
                    if (AcceptSymbol("("))
                    {
                        // Every bracketed expression becomes a tuple, so the grouping in "(1 + 2)
                        // * 3" is a one-member tuple holding 1 + 2. An empty "()" throws, because
                        // the list needs at least one expression.
                        var tuple = new MdxTupleExpression();
                        tuple.Members.AddRange(ParseExpressionList());
                        ExpectSymbol(")");
                        return tuple;
                    }
                    if (AcceptSymbol("{"))
                    {
                        var set = new MdxSetExpression();
                        // "{}" is allowed and gives a set with no elements.
                        if (!AcceptSymbol("}"))
                        {
                            set.Elements.AddRange(ParseExpressionList());
                            ExpectSymbol("}");
                        }
                        return set;
                    }
                    break;
            }
            throw Unexpected("an expression");
        }

        /// <summary>
        /// Reads (a, b, ...) from the opening bracket. An argument left empty, as in
        /// Descendants(m, , AFTER), is read as null.
        /// </summary>
        private MdxObjectList<MdxExpression> ParseArguments()
        {
            var arguments = new MdxObjectList<MdxExpression>();
            ExpectSymbol("(");
            // "f()" gives an empty list, not a null entry.
            if (AcceptSymbol(")"))
                return arguments;
            do
            {
                // A ',' or ')' where an argument should be adds null. "f(a,)" gives [a, null], and
                // "f(,)" gives [null, null].
                arguments.Add(IsSymbol(",") || IsSymbol(")") ? null : ParseExpression());
            }
            while (AcceptSymbol(","));
            ExpectSymbol(")");
            return arguments;
        }
    }
}
