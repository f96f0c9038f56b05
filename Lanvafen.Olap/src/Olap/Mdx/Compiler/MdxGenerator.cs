/*
 * Generate hands a statement to Select and anything else to Expression. Select writes the clauses
 * in order: WITH, SELECT axes, FROM, WHERE and CELL PROPERTIES, and calls itself for a sub-select
 * in FROM. Expression walks the expression tree by node type. Operand and Precedence together
 * decide where brackets are needed. The class keeps no state between calls.
 */
using System;
using System.Linq;
using System.Text;

namespace Lanvafen.Olap.Mdx.Compiler
{
    /// <summary>
    /// Prints the Mdx* object model as MDX text. Clauses go on lines of their own; operands are
    /// bracketed only where the operators' precedence needs it, so a parsed tree prints back to
    /// text that parses to the same tree.
    /// </summary>
    internal static class MdxGenerator
    {
        /// <summary>
        /// The top level, given to every node that is neither unary nor binary; a property's target
        /// must reach it, so a binary target prints as (a + b).Children.
        /// </summary>
        private const int PrimaryPrecedence = 10;

        /// <summary>
        /// A null object goes to Expression, which matches no type and returns an empty string, so
        /// nothing visible is appended; other nodes, such as a bare MdxAxis, throw.
        /// </summary>
        public static void Generate(MdxObject mdxObject, StringBuilder builder)
        {
            var select = mdxObject as MdxSelectStatement;
            var expression = mdxObject as MdxExpression;
            if (select != null)
                builder.Append(Select(select));
            else if (expression != null || mdxObject == null)
                builder.Append(Expression(expression));
            else
                throw new NotSupportedException("MDX is generated from a statement or an expression, not from " + mdxObject.GetType().Name);
        }

        private static string Select(MdxSelectStatement select)
        {
            var builder = new StringBuilder();
            if (select.With.Count > 0)
            {
                builder.AppendLine("WITH");
                foreach (var item in select.With)
                {
                    // Any item that is not a set is written as a member.
                    builder.Append(item is MdxWithSetItem ? "SET " : "MEMBER ");
                    builder.Append(Expression(item.Name)).Append(" AS ").Append(Expression(item.Expression));
                    var member = item as MdxWithMemberItem;
                    if (member != null)
                    {
                        // Calculation properties follow the expression on the same line, each
                        // after a comma.
                        foreach (var property in member.CalcProperties)
                            builder.Append(", ").Append(property.Name).Append(" = ").Append(Expression(property.Expression));
                    }
                    builder.AppendLine();
                }
            }

            builder.AppendLine("SELECT");
            // Axes are separated by a comma and a line break; with no axes, SELECT is followed by
            // nothing.
            builder.Append(string.Join("," + Environment.NewLine, select.Axes.Select(Axis)));

            // CubeSpecification wins, so a sub-select that takes the place of the source is
            // printed even while Cube still names the cube.
            MdxObject source = select.CubeSpecification ?? select.Cube;
            if (source != null)
            {
                var subSelect = source as MdxSelectStatement;
                builder.AppendLine().Append("FROM ");
                // A nested select is printed by the same method, inside brackets.
                builder.Append(subSelect != null ? "(" + Select(subSelect) + ")" : Expression((MdxExpression)source));
            }
            // A WHERE clause without an expression prints nothing.
            if (select.Where != null && select.Where.Expression != null)
                builder.AppendLine().Append("WHERE ").Append(Expression(select.Where.Expression));
            if (select.CellProperties.Count > 0)
                builder.AppendLine().Append("CELL PROPERTIES ").Append(List(select.CellProperties));
            return builder.ToString();
        }

        private static string Axis(MdxAxis axis)
        {
            var builder = new StringBuilder();
            if (axis.NonEmpty)
                builder.Append("NON EMPTY ");
            builder.Append(Expression(axis.Expression));
            if (axis.DimensionProperties.Count > 0)
                builder.Append(" DIMENSION PROPERTIES ").Append(List(axis.DimensionProperties));
            // For example: NON EMPTY {...} DIMENSION PROPERTIES x ON COLUMNS.
            return builder.Append(" ON ").Append(axis.Name).ToString();
        }

        private static string List(MdxObjectList<MdxExpression> list)
        {
            // A null element prints as an empty string, so Descendants(m, null, AFTER) gives
            // "Descendants(m, , AFTER)".
            return string.Join(", ", list.Select(Expression));
        }

        private static string Expression(MdxExpression expression)
        {
            var constant = expression as MdxConstantExpression;
            if (constant != null)
                return constant.Value;

            var reference = expression as MdxObjectReferenceExpression;
            if (reference != null)
                return reference.UniqueName;

            var tuple = expression as MdxTupleExpression;
            // Tuples keep their brackets even with one member, which matches how the parser reads
            // a bracketed expression.
            if (tuple != null)
                return "(" + List(tuple.Members) + ")";

            var set = expression as MdxSetExpression;
            if (set != null)
                return "{" + List(set.Elements) + "}";

            var function = expression as MdxFunctionExpression;
            if (function != null)
                return function.Name + "(" + List(function.Arguments) + ")";

            var property = expression as MdxPropertyExpression;
            if (property != null)
            {
                string text = Operand(property.Target, PrimaryPrecedence) + "." + property.Name;
                return property.Arguments == null ? text : text + "(" + List(property.Arguments) + ")";
            }

            var unary = expression as MdxUnaryExpression;
            if (unary != null)
            {
                // An operand that binds more loosely is bracketed: -(a + b), and NOT (x AND y),
                // because AND at 2 is below NOT at 3.
                int precedence = Precedence(unary);
                string operand = Operand(unary.Operand, precedence);
                // A space keeps "NOT x" a word apart and "- -x" from reading as a -- comment.
                bool space = char.IsLetter(unary.Operator[0]) || operand.StartsWith("-") || operand.StartsWith("+");
                return unary.Operator + (space ? " " : string.Empty) + operand;
            }

            var binary = expression as MdxBinaryExpression;
            if (binary != null)
            {
                // For a - (c - d), the left side passes at 5 but the right side needs 6, so it
                // keeps its brackets; a - b - c prints with none.
                int precedence = Precedence(binary);
                // Operators group from the left, so a right operand of the same precedence is bracketed.
                return Operand(binary.Left, precedence) + " " + binary.Operator + " " + Operand(binary.Right, precedence + 1);
            }

            // A left-out function argument.
            return string.Empty;
        }

        private static string Operand(MdxExpression operand, int minimumPrecedence)
        {
            string text = Expression(operand);
            // Brackets are added only when the operand binds more loosely than its context needs.
            return Precedence(operand) < minimumPrecedence ? "(" + text + ")" : text;
        }

        /// <summary>
        /// How tightly an expression binds, from OR (1) to a primary (10); the parser's levels.
        /// </summary>
        private static int Precedence(MdxExpression expression)
        {
            // Unary minus and plus (7) bind more tightly than * and /, but more loosely than the
            // range operator ":" and AS.
            var unary = expression as MdxUnaryExpression;
            if (unary != null)
                return unary.Operator == "NOT" ? 3 : 7;

            var binary = expression as MdxBinaryExpression;
            if (binary == null)
                return PrimaryPrecedence;
            switch (binary.Operator)
            {
                case "OR":
                case "XOR":
                    return 1;
                case "AND":
                    return 2;
                case "+":
                case "-":
                    return 5;
                case "*":
                case "/":
                    return 6;
                case ":":
                    return 8;
                case "AS":
                    return 9;
                default:
                    // Comparison operators (=, <>, <, <=, >, >=) and IS fall through to 4, which
                    // is above NOT and below + and -.
                    return 4;
            }
        }
    }
}
