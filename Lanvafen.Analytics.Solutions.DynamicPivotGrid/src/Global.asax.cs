/*
 * Sets up the web application when it starts: log4net reads its configuration, Web API routes are
 * registered, and every JsonConvert call made without explicit settings gets one shared set of
 * serializer defaults. The other lifecycle handlers are empty.
 */
#region using

using log4net.Config;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Web.Http;

#endregion

namespace Lanvafen.Analytics.Solutions.DynamicPivotGrid
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            // Reads the log4net configuration from the application's configuration file.
            XmlConfigurator.Configure();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            // Loops between objects are skipped instead of raising an error, and numbers and dates
            // use the invariant culture rather than the server's culture.
            var settings = new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                Culture = CultureInfo.InvariantCulture,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            };

            // The lambda returns the same settings instance on every call.
            JsonConvert.DefaultSettings = () => settings;
        }

        protected void Session_Start(object sender, EventArgs e)
        {
        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
        }

        protected void Application_Error(object sender, EventArgs e)
        {
        }

        protected void Session_End(object sender, EventArgs e)
        {
        }

        protected void Application_End(object sender, EventArgs e)
        {
        }
    }
}
