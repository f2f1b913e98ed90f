/*
 * Declares an API controller with no members and no endpoints.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using System.Web.Http;
using static RenraLix.Utilities.Erp;

namespace RenraLix.Controllers
{
    public class OdemeController : ApiController
    {
    }
}
