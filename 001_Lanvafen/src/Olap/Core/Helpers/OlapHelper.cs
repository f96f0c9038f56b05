namespace Lanvafen.Olap.Core.Helpers
{
    public static class OlapHelper
    {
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
    }
}
