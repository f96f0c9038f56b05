// Replacement for System.Web.Http.CorsHttpConfigurationExtensions (the Microsoft.AspNet.WebApi.Cors package is not served).
using System.Web.Http.Cors;

namespace System.Web.Http
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(httpConfiguration));
        }
    }
}
