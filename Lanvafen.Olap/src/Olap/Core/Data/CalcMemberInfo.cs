using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Lanvafen.Olap.Common.Utilities.ColorBrush;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// A calculated member of a layout, with the cell properties that it sets.
    /// </summary>
    public class CalcMemberInfo : CalculationInfoBase
    {
        public CalcMemberInfo()
        {
            NonEmptyBehavior = new List<string>();
        }

        public string FormatString { get; set; }

        /// <summary>
        /// The measures whose emptiness makes the member empty.
        /// </summary>
        public List<string> NonEmptyBehavior { get; set; }

        public Color BackColor { get; set; }

        public Color ForeColor { get; set; }

        /// <summary>
        /// The place of the member in the WITH clause.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// What follows "MEMBER name AS" in the WITH clause: the expression, then the cell properties
        /// that are set, for example
        /// <c>[Measures].[A] * 2, FORMAT_STRING = "#,0.00", NON_EMPTY_BEHAVIOR = {[Measures].[A]}</c>.
        /// Empty when there is no expression.
        /// </summary>
        public string GetScript()
        {
            if (string.IsNullOrEmpty(Expression))
                return string.Empty;

            var script = new StringBuilder(Expression);
            if (!string.IsNullOrEmpty(FormatString))
                script.AppendFormat(", FORMAT_STRING = \"{0}\"", FormatString.Replace("\"", "\"\""));
            if (NonEmptyBehavior != null && NonEmptyBehavior.Count > 0)
                script.AppendFormat(", NON_EMPTY_BEHAVIOR = {{{0}}}", string.Join(", ", NonEmptyBehavior));
            if (BackColor != null)
                script.AppendFormat(", BACK_COLOR = {0}", ToColorValue(BackColor));
            if (ForeColor != null)
                script.AppendFormat(", FORE_COLOR = {0}", ToColorValue(ForeColor));
            return script.ToString();
        }

        // The cube's colour integer: red in the low byte, then green, then blue.
        private static string ToColorValue(Color color)
        {
            return (color.R | (color.G << 8) | (color.B << 16)).ToString(CultureInfo.InvariantCulture);
        }
    }
}
