/*
 * Authenticates the caller and returns, as JSON, every Demirbaslar row whose SirketKodu equals the
 * authenticated company's code, projected to a fixed set of fields. Control runs from
 * AuthenticationHelper to one LINQ query over authResult.Erp and out through Ok, or back through
 * ToAuthErrorResponse when authentication fails.
 */
using System.Data.SqlClient;

using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using Newtonsoft.Json;
using RenraLix.Helpers;

namespace RenraLix.Controllers
{
    public class DemirbasController : ApiController
    {
        // Mevcut Get metodu, kimlik doğrulama yapıyor
        public IHttpActionResult Get()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts come from the authentication result and are disposed when this block
            // ends, so the query has to be materialized with ToList inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // A null AlisFiyati or NetDegeri is sent as 0, so clients get a number for both
                // fields.
                var result = authResult.Erp.Demirbaslar
                    .Where(demirbas => demirbas.SirketKodu == authResult.Company.SirketKodu)
                    .Select(demirbas => new
                    {
                        demirbas.Kodu,
                        demirbas.Adi,
                        demirbas.Kategori,
                        demirbas.Aktif,
                        demirbas.AlimTarihi,
                        demirbas.OmurAy,
                        AlisFiyati = demirbas.AlisFiyati ?? 0,
                        NetDegeri = demirbas.NetDegeri ?? 0,
                        demirbas.SeriNo,
                        demirbas.Aciklama1
                    })
                    .ToList();

                return Ok(result);
            }
        }
    }
}
