using ErpEntityLibrary;
using RenraLix.Helpers;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public class SatisTemsilcileriController : ApiController
    {
        public IHttpActionResult Get(bool tumu = false)
        {
            // Authentication must succeed before ErpSistem and Erp are used; on failure the
            // helper's error response is returned straight away.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed on return, so the query is materialised with ToList
            // inside this block.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Missing user settings count as unrestricted: null becomes false and 0.
                bool temsilciKullanimi = authResult.User.MobilTemsilciKullanimi ?? false;
                int temsilciId = authResult.User.MobilTemsilciId ?? 0;

                // Only one user-specific row is kept when tumu is false, the flag is true and the
                // id is nonzero; e.g. id 7 yields at most PlasiyerId 7, otherwise every active row
                // of the company is listed.
                var data = authResult.Erp.Plasiyer
                    .Where(plasiyerler => plasiyerler.SirketKodu == authResult.Company.SirketKodu &&
                                          plasiyerler.Aktif == true &&
                                          (tumu == true || temsilciKullanimi != true
                                           || temsilciId == 0 || plasiyerler.PlasiyerId == temsilciId))
                    .Select(plasiyerler => new
                    {
                        Id = plasiyerler.PlasiyerId,
                        PlasiyerId = plasiyerler.PlasiyerId,
                        Kodu = plasiyerler.Kodu,
                        Adi = plasiyerler.Adi
                    })
                    .OrderBy(x => x.Kodu)
                    .ToList();

                return Ok(data);
            }
        }
    }
}
