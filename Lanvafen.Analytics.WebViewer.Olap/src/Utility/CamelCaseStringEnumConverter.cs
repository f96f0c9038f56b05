/*
 * Writes enum values as their camel-cased names, so Ascending becomes "ascending".
 */
using Newtonsoft.Json.Converters;

namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    public class CamelCaseStringEnumConverter : StringEnumConverter
    {
        public CamelCaseStringEnumConverter()
        {
            CamelCaseText = true;
        }
    }
}
