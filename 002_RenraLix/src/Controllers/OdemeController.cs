using ErpEntityLibrary;
using PuantajWebServisi.Utilities;
using RenraLix.Donusumler;
using RenraLix.Helpers;
using RenraLix.Models.Odeme;
using System.Web.Http;
using static RenraLix.Models.DtoModel.RaporDtos;
using static RenraLix.Utilities.Erp;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Controller with no actions.
    /// </summary>
    public class OdemeController : ApiController
    {
    }
}
