/*
 * Starts the web application by registering Web API routes and setting process-wide Json.NET
 * defaults, and makes every request run with session state. Session is forced in two steps.
 * AuthenticateRequest sets the required behaviour, and PostMapRequestHandler replaces Web API's
 * handler with a subclass that implements IRequiresSessionState. Both run before ASP.NET acquires
 * session state, which is why they live in these events.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Http;
using System.Web.Http.WebHost;
using System.Web.SessionState;
using Newtonsoft.Json;

namespace Lanvafen.Analytics.PivotGrid
{
    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configure(config => WebApiConfig.Register(config));
            
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                Culture = CultureInfo.InvariantCulture,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            // DefaultSettings is a factory, but it returns the same settings instance on every
            // call, so all JsonConvert calls without explicit settings share it.
            // ReferenceLoopHandling.Ignore skips a property that points back to an object already
            // being written, instead of throwing.
            JsonConvert.DefaultSettings = () => jsonSerializerSettings;
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
            // SetSessionStateBehavior only takes effect if called before the AcquireRequestState
            // stage, and AuthenticateRequest is early enough.
            HttpContext.Current.SetSessionStateBehavior(SessionStateBehavior.Required);
        }

        protected void Application_PostMapRequestHandler(object sender, EventArgs e)
        {
            // Mono's session module passes over the behaviour set above and looks at the handler alone.
            if (HttpContext.Current.Handler is HttpControllerHandler)
                HttpContext.Current.Handler = new SessionControllerHandler(HttpContext.Current.Request.RequestContext.RouteData);
        }

        /// <summary>Web API's handler, marked as one that needs the session.</summary>
        private class SessionControllerHandler : HttpControllerHandler, IRequiresSessionState
        {
            /// <summary>
            /// Passing the route data on lets the base handler resolve the controller exactly as
            /// the replaced handler would have.
            /// </summary>
            public SessionControllerHandler(System.Web.Routing.RouteData routeData) : base(routeData)
            {
            }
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
