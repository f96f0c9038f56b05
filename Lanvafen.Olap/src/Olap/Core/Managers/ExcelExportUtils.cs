using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Lanvafen.Olap.Core.Managers
{
    /// <summary>
    /// How cell values go into a spreadsheet: their kind, and the Excel number format of a
    /// formatted value.
    /// </summary>
    public static class ExcelExportUtils
    {
        /// <summary>
        /// "Number" for a numeric value, "DateTime" for a date, "String" for anything else.
        /// </summary>
        public static string GetTypeForExcel(object value)
        {
            if (value is DateTime)
                return "DateTime";
            switch (Type.GetTypeCode(value == null ? null : value.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return "Number";
                default:
                    return "String";
            }
        }

        /// <summary>
        /// The number format that shows a number as the formatted value does: its decimals, its
        /// thousands separator, a percent sign and any text around the number (a currency sign).
        /// Of two separators the last is the decimal one, a single one is decimal unless it
        /// repeats. Example: "$1,234.50" gives "\"$\"#,##0.00". Text without digits gives "".
        /// </summary>
        public static string GetNumberFormat(string displayValue)
        {
            var match = Regex.Match(displayValue ?? string.Empty, @"^(?<prefix>[^\d\-]*)(?<number>-?\d[\d.,\u00A0 ]*\d|-?\d)(?<suffix>.*)$");
            if (!match.Success)
                return string.Empty;
            var number = match.Groups["number"].Value;
            var separators = number.Where(c => c == '.' || c == ',').ToList();
            var decimalSeparator = separators.Count == 0 || separators.Count(c => c == separators.Last()) > 1 ? (char?)null : separators.Last();
            var decimals = decimalSeparator == null ? 0 : number.Length - number.LastIndexOf(decimalSeparator.Value) - 1;
            var grouped = number.Any(c => c == ' ' || c == '\u00A0' || ((c == '.' || c == ',') && c != decimalSeparator));

            var suffix = match.Groups["suffix"].Value.Trim();
            var percent = suffix.StartsWith("%");
            if (percent)
                suffix = suffix.Substring(1).Trim();
            var format = new StringBuilder();
            format.Append(Literal(match.Groups["prefix"].Value.Trim()));
            format.Append(grouped ? "#,##0" : "0");
            if (decimals > 0)
                format.Append('.').Append('0', decimals);
            if (percent)
                format.Append('%');
            format.Append(Literal(suffix));
            return format.ToString();
        }

        /// <summary>
        /// True for a format code that Excel takes: digit placeholders, separators, quoted or
        /// escaped text, [..] sections, date and time codes, General and "@". Named formats of
        /// the server ("Standard", "Currency") and other words are not. "" is valid.
        /// </summary>
        public static bool IsValidFormat(string format)
        {
            if (string.IsNullOrEmpty(format))
                return true;
            var rest = Regex.Replace(format, "\"[^\"]*\"|\\\\.|\\[[^\\]]*\\]|[_*].|General|AM/PM|A/P|E[+-]", string.Empty, RegexOptions.IgnoreCase);
            return Regex.IsMatch(rest, @"^[0#?.,%;@:/\-+() $ymdhs]*$", RegexOptions.IgnoreCase);
        }

        private static string Literal(string text)
        {
            return text.Length == 0 ? string.Empty : "\"" + text.Replace("\"", string.Empty) + "\"";
        }
    }
}
