/*
 * Runs at application start. It maps attribute routes, then the api/{controller}/{action}/{id}
 * route with id optional, and adds GlobalExceptionLogger beside any existing exception loggers.
 */
using System.Web.Http;
using System.Web.Http.ExceptionHandling;
using RenraLix.Helpers;

namespace RenraLix
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            config.Services.Add(typeof(IExceptionLogger), new GlobalExceptionLogger());
        }
    }
}
