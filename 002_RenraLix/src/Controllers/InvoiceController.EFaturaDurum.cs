/*
 * Exposes three Web API actions that share one setup. Each authenticates through
 * AuthenticationHelper.AuthenticateAndSetupDatabase, returns its error response on failure, and
 * otherwise uses the ErpSistem and Erp contexts inside using blocks so both are disposed when the
 * action ends. The GET action lists Efaturalar rows for the caller's company within a date range
 * and filters them by the Earsiv flag. It also adds a currency code to each row, found through
 * Belgeler and Dovizturleri. The two POST actions set the approval fields on one record, matched
 * by FaturaNo and company, save it, and then write a log entry whose failure is ignored.
 */
using RenraLix.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using RenraLix.Models;
using RenraLix.Models.Invoice;
using System.Net.Http;
using RenraLix.Utilities;
using Newtonsoft.Json;




namespace RenraLix.Controllers
{
    public partial class InvoiceController : ApiController
    {
        /// <summary>
        /// Both dates arrive as strings and are parsed with DateTime.Parse. The earsiv flag selects
        /// which kind of record is listed and defaults to false.
        /// </summary>
        public IHttpActionResult GetGidenEfaturalar(string baslangicTarih, string bitisTarih, bool earsiv = false)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    // Truncating to midnight makes the start day fully included.
                    var baslangic = DateTime.Parse(baslangicTarih).Date;
                    // Adding a day and subtracting one tick makes the end inclusive: an end date
                    // of day D becomes D at 23:59:59.9999999, so rows issued at any time on D
                    // still match.
                    var bitis = DateTime.Parse(bitisTarih).Date.AddDays(1).AddTicks(-1);

                    // This query is deferred until ToList below. A null Earsiv counts as false, so
                    // such rows appear only when earsiv is false. The projection replaces null
                    // approval and sending fields with false or an empty string.
                    var sorgu = authResult.Erp.Efaturalar
                        .Where(x => x.SirketKodu == authResult.Company.SirketKodu
                                 && x.IssueDate >= baslangic
                                 && x.IssueDate <= bitis
                                 && (x.Earsiv ?? false) == earsiv)
                        .Select(ef => new
                        {
                            ef.FaturaNo,
                            ef.UUID,
                            ef.TaxInclusiveAmount,
                            ef.TaxExclusiveAmount,
                            ef.IssueDate,
                            ef.Earsiv,
                            ef.InvoiceTypeCode,
                            ef.AliciUnvani,
                            ef.AliciVkno,
                            Onaylandi = ef.YoneticiOnayi ?? false,
                            OnaylamaTarihi = ef.YoneticiOnayTarihi,
                            Onaylayan = ef.YoneticiOnaylayan ?? "",
                            GibeGonderildi = ef.GibeGonderildi ?? false,
                            ef.DurumKodu,
                            ef.DurumYazi
                        });

                    // The currency table is loaded into memory once, so the per-row lookup below
                    // filters a list instead of querying again.
                    var dovizListesi = authResult.Erp.Dovizturleri.ToList();

                    var sonuclar = new List<EFaturalarViewModel>();
                    // ToList runs the filtered query. Each row then triggers its own Belgeler
                    // query inside the loop.
                    foreach (var item in sorgu.ToList()) 
                    {
                        // An exception while building one row drops only that row; the rest of the
                        // list is still returned.
                        try
                        {

                            var model = new EFaturalarViewModel();
                            // Only a Belgeler row is found here, and only by number and company.
                            // When none exists, DovizTuru stays null.
                            var belge = authResult.Erp.Belgeler
                                .FirstOrDefault(x => x.No == item.FaturaNo
                                                  && x.SirketKodu == authResult.Company.SirketKodu);

                            // Null amounts become 0.
                            model.VergiHaricFiyat = item.TaxExclusiveAmount.GetValueOrDefault();
                            model.VergiDahilFiyat = item.TaxInclusiveAmount.GetValueOrDefault();
                            model.UUID = item.UUID;
                            model.TarihSaat = item.IssueDate;
                            model.GonderenUnvan = item.AliciUnvani;
                            model.GonderenVkno = item.AliciVkno;
                            model.InvoiceTypeCode = item.InvoiceTypeCode;
                            model.InvoiceNo = item.FaturaNo;
                            // Takes the MerkezBankasıKodu of the first currency whose DovizTuru
                            // equals the document's. If there is no match, the result is null.
                            model.DovizTuru = belge != null
                                ? dovizListesi
                                    .Where(x => x.DovizTuru == belge.DovizTuru)
                                    .Select(x => x.MerkezBankasıKodu)
                                    .FirstOrDefault()
                                : null;

                            model.Onaylandi = item.Onaylandi;
                            model.Onaylayan = item.Onaylayan;
                            model.OnaylamaTarihi = item.OnaylamaTarihi;
                            model.GibeGonderildi = item.GibeGonderildi;
                            model.DurumKodu = item.DurumKodu;
                            model.DurumYazi = item.DurumYazi;
                            // The success state is derived from DurumKodu alone through
                            // EBelgeDurumHelper.
                            model.BasariDurumu = EBelgeDurumHelper.GetBasariDurumu(item.DurumKodu);

                            sonuclar.Add(model);
                        }
                        catch
                        {
                            // Hata olsa da işleme devam et
                            continue;
                        }
                    }
                    

                    // The result may be an empty list when no rows match or every row failed.
                    return Ok(sonuclar);
                }
                catch (Exception ex)
                {
                    // A parse or query failure outside the per-row loop ends up here and returns a
                    // fixed message; the exception details are not sent.
                    return BadRequest("Veri Getirme Hatası");
                }
            }


        }

        /// <summary>
        /// Records an approval or rejection on an incoming record. A blank FaturaNo is rejected
        /// before any authentication or database work.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PutGelenEfaturaDurumGuncelleme([FromBody] PutEFaturaDurumGuncelleRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.FaturaNo))
                return BadRequest("Fatura numarası belirtilmelidir.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {

                // The lookup is limited to the caller's company and takes the first match.
                var efatura = authResult.Erp.EfaturalarGelen
                    .FirstOrDefault(x => x.FaturaNo == request.FaturaNo
                                      && x.SirketKodu == authResult.Company.SirketKodu);

                if (efatura == null)
                {
                    return BadRequest("Gelen e-Fatura bulunamadı.");
                }

                // 1. Fatura üzerindeki onaylama alanlarını güncelle
                if (request.Onaylandi)
                {
                    // Approval stores the current user's AdiSoyadi and the local server time.
                    efatura.YoneticiOnayi = true;
                    efatura.YoneticiOnaylayan = authResult.User.AdiSoyadi;
                    efatura.YoneticiOnayTarihi = DateTime.Now;
                }
                else
                {
                    // Rejection also overwrites the approver name and time, so after either choice
                    // these fields show who last decided and when. Only YoneticiOnayi differs
                    // between the branches.
                    efatura.YoneticiOnayTarihi = DateTime.Now;


                    efatura.YoneticiOnaylayan = authResult.User.AdiSoyadi;
                    efatura.YoneticiOnayi = false;

                }


                // Saving happens before logging, so a logging failure cannot undo the update. An
                // exception from SaveChanges is not caught here.
                authResult.Erp.SaveChanges();

                try
                {
                    var baslik = "Gelen E-Fatura Durum Güncelledi. Fatura No : " + request.FaturaNo;
                    var detay = $"Gelen E-Fatura Durum Güncelledi. Fatura No : {request.FaturaNo} Onaylandi: {request.Onaylandi}";
                    // The log entry uses the record's Id and the company code. Any exception from
                    // it is swallowed, and the action still returns Ok.
                    Erp.LogEkle(
                        baslik,
                        detay,
                        16,
                        1,
                        efatura.Id,
                        false,
                        true,
                        false,
                        authResult.User,
                        authResult.Company.SirketKodu,
                        authResult.Erp
                    );
                }
                catch { }

            }
            return Ok();
        }
        /// <summary>
        /// The same approval flow for Efaturalar rows. Only a null request is rejected up front;
        /// FaturaNo goes to the query as given.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PutEFaturaDurumGuncelle([FromBody] PutEFaturaDurumGuncelleRequest request)
        {
            if (request == null)
                return BadRequest("Fatura numarası belirtilmelidir.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                
                // Matches by FaturaNo and company, as the incoming version does, but against the
                // Efaturalar set.
                var efatura = authResult.Erp.Efaturalar
                    .FirstOrDefault(x => x.FaturaNo == request.FaturaNo
                                      && x.SirketKodu == authResult.Company.SirketKodu);

                if (efatura == null)
                {
                    return BadRequest("Giden e-Fatura bulunamadı.");
                }

                // 1. Fatura üzerindeki onaylama alanlarını güncelle
                if (request.Onaylandi)
                {
                    // Same field rules as the incoming action: both outcomes record the user and
                    // the time, and only the flag differs.
                    efatura.YoneticiOnayi = true;
                    efatura.YoneticiOnaylayan = authResult.User.AdiSoyadi;
                    efatura.YoneticiOnayTarihi = DateTime.Now;
                }
                else
                {
                    efatura.YoneticiOnayTarihi = DateTime.Now;


                    efatura.YoneticiOnaylayan = authResult.User.AdiSoyadi;
                    efatura.YoneticiOnayi = false;

                }
                

                // The change is saved before the log attempt, so the update persists even if
                // logging fails.
                authResult.Erp.SaveChanges();
                try
                {
                    var baslik = "E-Fatura Durum Güncelledi. Fatura No : " + request.FaturaNo;
                    var detay = $"E-Fatura Durum Güncelledi. Fatura No : {request.FaturaNo} Onaylandi: {request.Onaylandi}";
                    // The log title and detail carry the invoice number and the requested
                    // Onaylandi value. Failures are ignored.
                    Erp.LogEkle(
                        baslik,
                        detay,
                        16,
                        1,
                        efatura.Id,
                        false,
                        true,
                        false,
                        authResult.User,
                        authResult.Company.SirketKodu,
                        authResult.Erp
                    );
                }
                catch { }

            }
            // Ok means the record was found and saved, whether or not the log entry was written.
            return Ok();
        }
        
    }
}
