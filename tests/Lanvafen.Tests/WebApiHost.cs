using System.Net.Http;
using System.Web.Http;
using Lanvafen.Analytics.PivotGrid;

namespace Lanvafen.Tests
{
    /// <summary>
    /// Sends a request through the web app's Web API configuration, as the host does: a GET without
    /// content, else a POST of it.
    /// </summary>
    internal static class WebApiHost
    {
        public static HttpResponseMessage Send(string url, HttpContent content = null)
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            config.EnsureInitialized();
            using (var client = new HttpClient(new HttpServer(config)))
                return content == null
                    ? client.GetAsync("http://localhost/" + url).Result
                    : client.PostAsync("http://localhost/" + url, content).Result;
        }
    }
}
