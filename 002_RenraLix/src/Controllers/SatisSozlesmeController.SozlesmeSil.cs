/*
 * Deletes a sales contract of the authenticated company, refusing when any of its detail rows is
 * invoiced or any payment-plan row has a non-zero paid amount. Once both checks pass, it marks the
 * contract, its detail rows and its payment-plan rows for removal. It also clears the contract
 * link on the first matching offer, then writes every change with one SaveChanges call.
 */
using ErpEntityLibrary;
using Kutuphanem;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using RenraLix.Helpers;
using RenraLix.Models.Erp;
using RenraLix.Utilities;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.ModelBinding;
using static Kutuphanem.Sistem;

namespace RenraLix.Controllers
{
    public partial class SatisSozlesmeController : ApiController
    {
        public IHttpActionResult DeleteSatisSozlesmesi(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            // Both contexts are disposed when the method returns, on every path after this line.
            using var erpSistem = authResult.ErpSistem;
            using var erp = authResult.Erp;
            // Because of the company-code filter, another company's contract id gives the same
            // not-found error as a missing id.
            var sozlesme = erp.SatisSozlesmeleri.FirstOrDefault(x => x.Id == id && x.SirketKodu == authResult.Company.SirketKodu);
            if (sozlesme == null)
                return BadRequest("Sözleşme bulunamadı.");
            // Faturalandırılmış satır kontrolü
            if (erp.SatisSozlesmeDetaylari.Any(x => x.SozlesmeId == id && x.Faturalandi != null && x.Faturalandi.Value == true))
                return BadRequest("Faturalandırılmış sözleşme detayları bulunan sözleşme silinemez.");

            // Ödeme planı kontrolü
            if (erp.SozlesmeOdemePlani.Any(x => x.SozlesmeId == id && x.OdenenTutar != 0 && x.OdenenTutar != null))
                return BadRequest("Ödeme planında ödenmiş tutar bulunan sözleşme silinemez.");

            // Sözleşmeyi sil
            erp.SatisSozlesmeleri.Remove(sozlesme);

            // İlgili detayları sil
            var detaylar = erp.SatisSozlesmeDetaylari.Where(x => x.SozlesmeId == id).ToList();
            // Detail and payment rows are matched by SozlesmeId alone, without the company filter,
            // and stay in the database until SaveChanges.
            erp.SatisSozlesmeDetaylari.RemoveRange(detaylar);

            // İlgili ödeme planını sil
            var odemeSatirlari = erp.SozlesmeOdemePlani.Where(x => x.SozlesmeId == id).ToList();
            erp.SozlesmeOdemePlani.RemoveRange(odemeSatirlari);

            // Eğer bir teklifle ilişkiliyse SozlesmeOlustu'yu false yap
            var teklif = erp.Teklifler.FirstOrDefault(x => x.SozlesmeId == id);
            // Only the first offer pointing to this contract is reset.
            if (teklif != null)
            {
                teklif.SozlesmeOlustu = false;
                teklif.SozlesmeId = 0;
            }

            // Any earlier return leaves the database unchanged, because nothing is written before
            // this call.
            erp.SaveChanges();
            return Ok();
        }
    }
}
