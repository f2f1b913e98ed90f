/*
 * Declares part of a Web API controller that holds one fixed, compile-time flag.
 */
using ErpEntityLibrary;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
    {
        /// <summary>
        /// Private members are visible to every part of this partial class.
        /// </summary>
        private const bool RestStokZorunlu = false;
    }
}
