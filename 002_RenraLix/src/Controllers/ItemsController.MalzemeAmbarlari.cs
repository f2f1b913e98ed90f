/*
 * Authenticates the request and returns the caller's company MalzemeAmbarlari rows with HTTP 200.
 * If authentication fails, the helper's error response is returned instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;


namespace RenraLix.Controllers
{
    public partial class ItemsController : ApiController
    {
        
        public IHttpActionResult GetMalzemeAmbarlari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts are disposed when this block exits, including on the return from
            // inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                    Erp_EntitiyEntities db = authResult.Erp;
                    // ToList runs the query now, so the result is already loaded when the contexts
                    // are disposed and the response is serialized.
                    List<MalzemeAmbarlari> malzemeAmbarlari = db.MalzemeAmbarlari.Where(x=>x.SirketKodu == authResult.SirketKodu).ToList();
                    return Ok(malzemeAmbarlari);
             }
        }

        public void Post([FromBody] Utilities.Malzemeler Malzeme)
        {
        }

        public void Put(int id, [FromBody] string value)
        {
        }

        public void Delete(int id)
        {
        }
    }
}
