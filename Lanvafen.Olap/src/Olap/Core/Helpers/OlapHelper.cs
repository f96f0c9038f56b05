using System;

namespace Lanvafen.Olap.Core.Helpers
{
    public static class OlapHelper
    {
        private const string MeasuresName = "[Measures]";

        /// <summary>
        /// A name as MDX writes it: in square brackets, with "]" doubled inside. A name that already
        /// stands in brackets is returned as it is.
        /// </summary>
        public static string ConvertToQueryStyle(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var trimmed = name.Trim();
            if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
                return trimmed;
            return "[" + trimmed.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// A sub-cube (a SELECT statement) as the FROM clause takes it: in parentheses.
        /// </summary>
        public static string ConvertSubCubeToQueryStyle(string subCube)
        {
            var trimmed = subCube.Trim();
            if (trimmed.StartsWith("(") && trimmed.EndsWith(")"))
                return trimmed;
            return "(" + trimmed + ")";
        }

        /// <summary>
        /// A member, set or cube name with its square brackets, which are added when it has none.
        /// </summary>
        public static string CheckSquareBrackets(string name)
        {
            return ConvertToQueryStyle(name);
        }

        /// <summary>
        /// The name as it reads outside MDX: ConvertToQueryStyle undone, so [Sales]] Amount] gives
        /// Sales] Amount. A name not in brackets is returned as it is.
        /// </summary>
        public static string ConvertToNormalStyle(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            var trimmed = name.Trim();
            if (trimmed.Length < 2 || !trimmed.StartsWith("[") || !trimmed.EndsWith("]"))
                return trimmed;
            return trimmed.Substring(1, trimmed.Length - 2).Replace("]]", "]");
        }

        /// <summary>
        /// The last part of a unique name, without the key mark: [Date].[Calendar].[Year] gives
        /// [Year], [Date].[Calendar].&amp;[2024] gives [2024].
        /// </summary>
        public static string GetKEY(string uniqueName)
        {
            if (string.IsNullOrEmpty(uniqueName))
                return uniqueName;
            int lastDot = -1;
            bool inBrackets = false;
            for (int i = 0; i < uniqueName.Length; i++)
            {
                char c = uniqueName[i];
                if (!inBrackets && c == '[')
                    inBrackets = true;
                else if (inBrackets && c == ']')
                {
                    if (i + 1 < uniqueName.Length && uniqueName[i + 1] == ']')
                        i++;
                    else
                        inBrackets = false;
                }
                else if (!inBrackets && c == '.')
                    lastDot = i;
            }
            return uniqueName.Substring(lastDot + 1).TrimStart('&');
        }

        /// <summary>
        /// True for the unique name of the measures' hierarchy or of one of its members.
        /// </summary>
        public static bool IsMeasure(this string uniqueName)
        {
            return uniqueName != null
                && (string.Equals(uniqueName, MeasuresName, StringComparison.OrdinalIgnoreCase)
                    || uniqueName.StartsWith(MeasuresName + ".", StringComparison.OrdinalIgnoreCase));
        }
    }
}
