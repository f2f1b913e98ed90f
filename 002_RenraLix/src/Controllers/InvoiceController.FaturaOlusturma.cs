/*
 * Two Web API actions for invoices, each authenticating through AuthenticationHelper and disposing
 * the ERP contexts it gets back. The first returns the next document number and labels it EFATURA,
 * EARSIV or KAGIT, based on the document type, the secret-document flag and the account's Efatura
 * flag. The second loads a type 6 or 8 document for the caller's company and finds or creates its
 * Efaturalar record. It then hands that record's number and UUID to EfaturaSmart and marks the
 * record as sent only when sending succeeds.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Invoice;
using RenraLix.Utilities;
using System;
using System.Linq;
using System.Web.Http;
using static RenraLix.Utilities.Erp;

namespace RenraLix.Controllers
{
    public partial class InvoiceController : ApiController
    {
        private static readonly short[] EInvoiceArchiveDocumentTypes = new short[] { 6, 8, 9 };
        #region Fatura Olusturma Sureci
        /// <summary>
        /// If no account has the given cariId, such as the default 0 when none uses that id, the
        /// paper numbering at the end is used.
        /// </summary>
        public IHttpActionResult GetFaturaNumaraGetir(int type, int cariId = 0, bool gizliBelge = false)
        {
            // 1) Ortak doğrulama ve kurulum
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Dispose garantisi ve cariler.Where(x => x.CariId == cariId) sorgusu.
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {
                Cari cari = erp.Cariler.FirstOrDefault(x => x.CariId == cariId);

                var result = new FaturaNumaraGetirViewModel();

                // Cari bulunduysa ve type 6, 8 veya 9 ise belge ve fatura numaraları alınır
                if (cari != null && (type == 6 || type == 8 || type == 9))
                {
                    // Secret documents are numbered in the invoice/dispatch module with the type
                    // shifted by 30, for example 8 becomes 38, while the label still follows the
                    // account's Efatura flag.
                    if (gizliBelge == true)
                    {
                        type = gizliBelge == true ? type + 30 : type;
                        result.FaturaNo = Erp.YeniKayitNumarasiGetir(Modul.FaturaIrsaliye, type, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        result.FaturaIcerigi = cari.Efatura == true ? "EFATURA" : "EARSIV";
                        return Ok(result);
                    }

                    // Otherwise the type is replaced by 1 for e-invoice accounts and 2 for the
                    // rest, and numbering moves to the Efatura module, so 6, 8 and 9 share one
                    // sequence per label.
                    type = cari.Efatura == true ? 1 : 2;
                    result.FaturaNo = Erp.YeniKayitNumarasiGetir(Modul.Efatura, type, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    result.FaturaIcerigi = type == 1 ? "EFATURA" : "EARSIV";
                    return Ok(result);
                }


                // Reached for a missing account or a type outside 6, 8 and 9; for example type 3
                // with gizliBelge becomes 33.
                type = gizliBelge == true ? type + 30 : type;

                result.FaturaNo = Erp.YeniKayitNumarasiGetir(Modul.FaturaIrsaliye, type, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                result.FaturaIcerigi = "KAGIT";

                return Ok(result);
            }
        }

        #endregion

        public IHttpActionResult GetGibFaturaGonder([FromUri] int id)
        {
            // 1) Ortak doğrulama ve kurulum
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            {// 1) belge_id ve şirket koduyla belgeyi getir
                var ctx = authResult.Erp;

                // Matching the company code as well as the id limits the lookup to the caller's
                // company.
                var belge = ctx.Belgeler
                    .FirstOrDefault(x => x.BelgeId == id && x.SirketKodu == authResult.Company.SirketKodu);

                if (belge == null)
                    return BadRequest("Fatura bulunamadı.");

                // Type 9 is refused here even though numbering above treats it as electronic.
                if (belge.Turu != 8 && belge.Turu != 6)
                    return BadRequest("Sadece satış ve alım iade faturaları için GİB gönderimi yapılabilir.");

                // 2) Belgenin FaturaNo'su ile Efatura eşleştir
                var efaturalar = ctx.Efaturalar
                    .FirstOrDefault(e =>
                        e.FaturaNo == belge.No &&
                        e.SirketKodu == authResult.Company.SirketKodu && e.ProfileID == belge.EfaturaSenaryoText);

                // The match also requires the document's current scenario, so after a scenario
                // change a new record with a new UUID is created.
                if (efaturalar == null)
                {
                    efaturalar = new Efaturalar();
                    string uuid = Guid.NewGuid().ToString();

                    efaturalar.XmlUbl = null;
                    efaturalar.ProfileID = belge.EfaturaSenaryoText;
                    efaturalar.UUID = uuid;
                    efaturalar.TarihSaat = DateTime.Now;
                    efaturalar.IssueDate = belge.Tarih;
                    efaturalar.TaxInclusiveAmount = belge.GenelToplam;
                    efaturalar.TaxExclusiveAmount = belge.Net;
                    efaturalar.FaturaNo = belge.No;
                    efaturalar.SirketKodu = authResult.Company.SirketKodu;
                    efaturalar.InvoiceTypeCode = belge.EfaturaTipiText;
                    efaturalar.Earsiv = belge.Earsivfatura;

                    var cariEntity = authResult.Erp.Cariler.FirstOrDefault(x => x.CariId == belge.CariId);

                    if (cariEntity != null)
                    {
                        // SirketTuru 0 sends the TCK number as the recipient id, any other value
                        // the tax number.
                        efaturalar.AliciVkno = cariEntity.SirketTuru == 0 ? cariEntity.TckNo : cariEntity.VergiNo;
                        efaturalar.AliciUnvani = cariEntity.Adi;
                    }

                    authResult.Erp.Efaturalar.Add(efaturalar);
                    // Saved before sending, so a failed send leaves the record in place and a
                    // retry finds it and reuses its UUID.
                    authResult.Erp.SaveChanges();
                }

                // 3) GİB'e gönder
                var smart = new Helpers.SmartDonusum.EfaturaSmart();
                var gonderSonuc = smart.hizliFaturaGonderEfaturaQuantum(authResult.Company, authResult.ErpSistem, authResult.Erp, belge.EfaturaSenaryoText, efaturalar.FaturaNo, efaturalar.UUID, false, belge.BelgeId, false, true);
                smart = null;
                if (gonderSonuc.hata)
                {
                    return BadRequest(gonderSonuc.mesaj);
                }

                // 4) Başarılıysa e-fatura kaydını güncelle
                efaturalar.GibeGonderildi = true;
                // ctx is the same context the record was loaded into or added to, so this saves
                // the sent flag on that record.
                ctx.SaveChanges();

                return Ok("Fatura Başarıyla Gönderildi.");

            }
        }
    }
}
