/*
 * Serves a GET endpoint that reports the service version read from application settings.
 */
using System.Configuration;
using System.Net.Http;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Erp;

namespace RenraLix.Controllers
{
    public class SystemController : ApiController
    {
        [HttpGet]
        public IHttpActionResult GetSystemInfo()
        {
            var versiyon = ConfigurationManager.AppSettings["ServisVersion"];
            // A missing, empty or whitespace setting falls back to 0.0.0, so the response always
            // carries a version.
            if (string.IsNullOrWhiteSpace(versiyon))
                versiyon = "0.0.0";

            var sistemDataInfo = new SystemDataViewModel();
            sistemDataInfo.Versiyon = versiyon;

            return Ok(sistemDataInfo);
        }
    }
}
