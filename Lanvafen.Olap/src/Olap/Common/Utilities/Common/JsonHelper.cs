using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvafen.Olap.Common.Utilities.Common
{
    public static class JsonHelper
    {
        /// <summary>
        /// The JSON text indented for reading.
        /// </summary>
        public static string FormatJson(string json)
        {
            return JToken.Parse(json).ToString(Formatting.Indented);
        }
    }
}
