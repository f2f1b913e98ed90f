/*
 * Deletes one offer and its detail rows for the caller's company, then logs it. The steps run in
 * this order: authenticate and open the contexts, load, validate, remove, save, log.
 */
using System.Linq;
using System.Data.Entity;
using System.Web.Http;
using System.Collections.Generic;
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class TeklifController : ApiController
    {
        #region Remove Teklif Function

        public IHttpActionResult RemoveTeklif(int id)
        {
            // On failure the error message goes back as a 400 before any data is read.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return BadRequest(authResult.ErrorMessage);

            // Both contexts are disposed when the block ends, even on the early BadRequest
            // returns.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Also filtering on SirketKodu means another company's id yields null and the
                // not-found response.
                var teklif = authResult.Erp.Teklifler
                              .Where(x => x.TeklifId == id && x.SirketKodu == authResult.Company.SirketKodu)
                              .FirstOrDefault();

                var teklifDetaylari = authResult.Erp.TeklifDetaylari
                                .Where(x => x.TeklifId == id && x.SirketKodu == authResult.Company.SirketKodu)
                                .ToList();

                if (teklif == null)
                    return BadRequest("Seçilen Teklif Bulunamadı. Lütfen Geçerli Bir Teklif Seçin.");

                // A status of 1 blocks deletion.
                if (teklif.GerceklesmeDurumu == 1)
                    return BadRequest($"{teklif.No} Numaralı Teklif Silinemez! Siparişe Dönüşmüş.");

                // The number is captured before removal so the log text can still use it.
                string teklifNo = teklif.No;

                authResult.Erp.Teklifler.Remove(teklif);

                authResult.Erp.TeklifDetaylari.RemoveRange(teklifDetaylari);

                // Header and details are removed in a single SaveChanges call.
                authResult.Erp.SaveChanges();

                string logDetail = "Teklif Sildi. Teklif No : " + teklifNo;
                string logHeader = "Teklif Sildi. Teklif No : " + teklifNo;
                // The log entry is written only after the save returns without throwing.
                Utilities.Erp.LogEkle(logDetail, logHeader, 14, 1, id, true, false, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
            }

            return Ok();
        }

        #endregion
    }
}
