/*
 * Serves an HTTP GET that lists the calling company's Visa POS records, each with two money
 * totals. The authentication helper first checks the request and prepares the database contexts.
 * The query then keeps only POS rows whose SirketKodu matches the company. For each POS it sums
 * bank movements twice: Bakiye counts only movements with VisaPosCozuldu false, and ToplamCiro
 * counts every movement. The list is sorted by Kodu.
 */
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Cari;
using RenraLix.Models.Tahsilat;

namespace RenraLix.Controllers
{
    public class VisaPosController : ApiController
    {
        [HttpGet]
        public IHttpActionResult Get()
        {
            // Helper Otomatik Olarak Token Doğrulaması
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // On failure the helper's error response is returned before any database context is
            // used.
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts are disposed when this block ends, so the query must run to completion
            // inside it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Sum over no matching movements yields null, so the null check turns it into 0.
                // For example, a POS with no bank movements gets Bakiye 0 and ToplamCiro 0.
                var query = authResult.Erp.VisaPoslar
                    .Where(visaposlar => visaposlar.SirketKodu == authResult.Company.SirketKodu)
                    .Select(visaposlar => new VisaPosViewModel
                    {
                        Id = visaposlar.PosId,
                        Adi = visaposlar.Adi,
                        Kodu = visaposlar.Kodu,

                        Bakiye = authResult.Erp.BankaHareketleri
                            .Where(x => x.VisaPosId == visaposlar.PosId
                                    && x.VisaPosCozuldu == false
                                    && x.SirketKodu == authResult.Company.SirketKodu)
                            .Sum(x => x.Tutar) ?? 0,

                        ToplamCiro = authResult.Erp.BankaHareketleri
                            .Where(x => x.VisaPosId == visaposlar.PosId
                                    && x.SirketKodu == authResult.Company.SirketKodu)
                            .Sum(x => x.Tutar) ?? 0
                    });

                // ToList runs the query here, while both contexts are still open.
                var list = query.OrderBy(x => x.Kodu).ToList();
                return Ok(list);
            }
        }
    }
}
