// Replacement for System.Web.Http.Cors.EnableCorsAttribute (the Microsoft.AspNet.WebApi.Cors package is not served):
// marks a controller or an action whose responses carry the CORS headers that CorsMessageHandler adds.
using System.Linq;

namespace System.Web.Http.Cors
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class EnableCorsAttribute : Attribute
    {
        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            Origins = origins;
            Headers = headers;
            Methods = methods;
        }

        public string Origins { get; private set; }

        public string Headers { get; private set; }

        public string Methods { get; private set; }

        internal bool AllowsOrigin(string origin)
        {
            return Origins == "*" || Split(Origins).Contains(origin, StringComparer.OrdinalIgnoreCase);
        }

        internal static string[] Split(string list)
        {
            return list.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
