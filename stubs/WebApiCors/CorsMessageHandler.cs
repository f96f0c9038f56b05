// Replacement for the CORS message handler of System.Web.Http.Cors (the Microsoft.AspNet.WebApi.Cors package is not
// served): finds the action that a request reaches, and where it or its controller carries EnableCorsAttribute, answers
// the preflight OPTIONS request and adds Access-Control-Allow-Origin to the response.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using System.Web.Http.Hosting;

namespace System.Web.Http.Cors
{
    public class CorsMessageHandler : DelegatingHandler
    {
        private readonly HttpConfiguration _configuration;

        public CorsMessageHandler(HttpConfiguration configuration)
        {
            _configuration = configuration;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var origin = request.Headers.Contains("Origin") ? request.Headers.GetValues("Origin").First() : null;
            if (origin == null)
                return await base.SendAsync(request, cancellationToken);

            var requestedMethod = request.Headers.Contains("Access-Control-Request-Method")
                ? request.Headers.GetValues("Access-Control-Request-Method").First() : null;
            if (request.Method == HttpMethod.Options && requestedMethod != null)
            {
                var preflightPolicy = FindPolicy(request, new HttpMethod(requestedMethod));
                if (preflightPolicy == null || !preflightPolicy.AllowsOrigin(origin))
                    return await base.SendAsync(request, cancellationToken);

                var preflight = request.CreateResponse(HttpStatusCode.OK);
                AddOrigin(preflight, preflightPolicy, origin);
                // Unlike the Web API CORS package, which refuses a preflight whose requested
                // method or headers its policy does not list, this stub never checks them: a
                // listed policy is sent back as it stands, and only "*" echoes the request. It
                // also never writes Access-Control-Allow-Credentials, Access-Control-Max-Age or
                // Access-Control-Expose-Headers, since its attribute has no such settings.
                preflight.Headers.Add("Access-Control-Allow-Methods", preflightPolicy.Methods == "*" ? requestedMethod : preflightPolicy.Methods);
                var requestedHeaders = request.Headers.Contains("Access-Control-Request-Headers")
                    ? string.Join(",", request.Headers.GetValues("Access-Control-Request-Headers")) : null;
                var allowedHeaders = preflightPolicy.Headers == "*" ? requestedHeaders : preflightPolicy.Headers;
                if (!string.IsNullOrEmpty(allowedHeaders))
                    preflight.Headers.Add("Access-Control-Allow-Headers", allowedHeaders);
                return preflight;
            }

            var policy = FindPolicy(request, request.Method);
            var response = await base.SendAsync(request, cancellationToken);
            if (policy != null && policy.AllowsOrigin(origin))
                AddOrigin(response, policy, origin);
            return response;
        }

        private static void AddOrigin(HttpResponseMessage response, EnableCorsAttribute policy, string origin)
        {
            response.Headers.Add("Access-Control-Allow-Origin", policy.Origins == "*" ? "*" : origin);
        }

        // Selects the controller and action as Web API will, for the given method; null when none matches or neither
        // carries the attribute.
        private EnableCorsAttribute FindPolicy(HttpRequestMessage request, HttpMethod method)
        {
            var originalMethod = request.Method;
            request.Method = method;
            try
            {
                var routeData = _configuration.Routes.GetRouteData(request);
                if (routeData == null)
                    return null;
                request.SetRouteData(routeData);
                var controllerDescriptor = _configuration.Services.GetHttpControllerSelector().SelectController(request);
                var controllerContext = new HttpControllerContext(_configuration, routeData, request)
                {
                    ControllerDescriptor = controllerDescriptor
                };
                var actionDescriptor = _configuration.Services.GetActionSelector().SelectAction(controllerContext);
                return actionDescriptor.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault()
                    ?? controllerDescriptor.GetCustomAttributes<EnableCorsAttribute>().FirstOrDefault();
            }
            catch (HttpResponseException)
            {
                return null;
            }
            finally
            {
                request.Method = originalMethod;
                if (originalMethod != method)
                    request.Properties.Remove(HttpPropertyKeys.HttpRouteDataKey);
            }
        }
    }
}
