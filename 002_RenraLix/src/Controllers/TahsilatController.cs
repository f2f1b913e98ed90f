/*
 * Declares an ASP.NET Web API controller whose class body is empty, so it defines no actions.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Erp;
using RenraLix.Utilities;
using System.Data.Entity;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public class TahsilatController : ApiController
    {
       

    }

}
