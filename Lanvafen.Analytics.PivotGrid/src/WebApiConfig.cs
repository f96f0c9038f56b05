/*
 * Configures Web API: it enables CORS support and attribute routing, and adds a global filter that
 * turns any unhandled action exception into a 500 response.
 */
namespace Lanvafen.Analytics.PivotGrid
{
    using System;
    using System.Web.Http;
    using System.Web.Http.Cors;
    using System.Web.Http.ExceptionHandling;
    using System.Web.Http.Filters;
    using System.Web.Http.Tracing;

    public class ExceptionHandlingAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext context)
        {
            // The exception message becomes the plain-text response body, with the reason phrase
            // Server Exception.
            throw new HttpResponseException(new System.Net.Http.HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError)
            {
                Content = new System.Net.Http.StringContent(context.Exception.Message),
                ReasonPhrase = "Server Exception",
            });
        }
    }

    public static class WebApiConfig
    {


        public static void Register(HttpConfiguration config)
        {
            config.EnableCors();
            config.Filters.Add(new ExceptionHandlingAttribute());

            // Maps the RoutePrefix and Route attributes, so the action is reached at
            // api/cnp/transformCnpLayoutToOrdinaryLayout.
            config.MapHttpAttributeRoutes();
        }
    }
}
