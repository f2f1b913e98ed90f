using System.Globalization;
using System.Threading;
using System.Web.Http;

namespace RenraLix
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }

        // Mono's FastCGI host names the request headers when they are first read, lower-casing in the current
        // culture, so Web.config's tr-TR made "CihazModeli" "Cıhazmodelı". Build them invariant; the code keeps tr-TR.
        protected void Application_BeginRequest()
        {
            var kultur = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            _ = Request.Headers.Count;
            Thread.CurrentThread.CurrentCulture = kultur;
        }
    }
}
