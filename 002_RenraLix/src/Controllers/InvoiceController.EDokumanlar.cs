/*
 * Serves electronic invoices through four authenticated GET endpoints on the invoice API
 * controller. The two document endpoints return a rendered PDF for an incoming or an outgoing
 * invoice. Each first asks the EfaturaSmart integrator adapter for a ready PDF by UUID. Failing
 * that, it renders the UBL XML through IrsaliyeController.PdfSharpConvertFatura, taking the XML
 * from the invoice row, from the integrator or, for outgoing invoices, from local generation. The
 * other two endpoints list stored incoming invoices for a date range, or pull new incoming
 * documents from the integrator and insert any whose UUID is not yet stored.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Helpers.SmartDonusum;
using RenraLix.Models.Invoice;
using RenraLix.QueryDocumentWSService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Http;


namespace RenraLix.Controllers
{

    public partial class InvoiceController : ApiController
    {


        /// <summary>
        /// Returns the PDF bytes of a received invoice, found by invoice number within the
        /// authenticated company.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGelenEDokuman(string No)
        {
            // Authentication must succeed before any context is touched; on failure its result
            // becomes the error response and nothing else runs.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            var entegratorAdapter = new EfaturaSmart();
            using (var _erpSistem = authResult.ErpSistem)
            {
                using (var _erp = authResult.Erp)
                {
                    // Takes the first matching row the query returns; the query specifies no
                    // ordering, so duplicate numbers within a company give no defined choice.
                    var efaturaContents = _erp.EfaturalarGelen
                        .Where(e => e.FaturaNo == No && e.SirketKodu == authResult.Company.SirketKodu)
                        .FirstOrDefault();
                    if (efaturaContents == null)
                    {
                        return BadRequest("E-Fatura dokümanı veya PDF içeriği bulunamadı. Fatura sistemde bulunmayabilir ya da henüz PDF taslağı oluşturulmamış olabilir.");
                    }

                    // Picks the prefix passed to every integrator call for this invoice: 3 when
                    // ProfileID is "EARSIVFATURA", and 1 for any other profile, including null.
                    int prefix = efaturaContents.ProfileID == "EARSIVFATURA" ? 3 : 1;

                    // Entegratör'den PDF'i önce çek
                    var pdfResult = entegratorAdapter.GetInvoiceFile(authResult.Company, prefix, efaturaContents.UUID, "PDF");
                    // A PDF is accepted only if the result is non-null, carries no error flag and
                    // has non-empty data. Any other result falls through to XML rendering instead
                    // of returning the integrator's error.
                    if (pdfResult != null && !pdfResult.hata && pdfResult.Data != null && pdfResult.Data.Length > 0)
                    {
                        return Ok(pdfResult.Data);
                    }

                    // PDF entegratörden gelmedi, XML üzerinden local dönüşüm yap (fallback)
                    if (efaturaContents.XmlUbl == null)
                    {
                        // Asks the integrator for the XML only when the row has none stored; a
                        // stored XML skips this call entirely.
                        var xmlResult = entegratorAdapter.GetInvoiceFile(authResult.Company, prefix, efaturaContents.UUID, "XML");
                        if (xmlResult.hata)
                        {
                            return BadRequest(xmlResult.mesaj);
                        }
                        // Stores the fetched XML on the tracked row so the SaveChanges below
                        // persists it and later requests skip the fetch.
                        efaturaContents.XmlUbl = xmlResult.Data;
                    }

                    // Decodes the stored XML bytes as UTF-8 text before rendering.
                    string xmlContent = System.Text.Encoding.UTF8.GetString(efaturaContents.XmlUbl);
                    byte[] bb = IrsaliyeController.PdfSharpConvertFatura(xmlContent, efaturaContents.UUID, false, 1, efaturaContents.FaturaNo);
                    // Runs after rendering, so if PdfSharpConvertFatura throws, a freshly fetched
                    // XML is not persisted.
                    _erp.SaveChanges();
                    return Ok(bb);
                }
            }
        }

        /// <summary>
        /// Returns the PDF bytes of an outgoing document found by number within the company,
        /// creating its e-invoice row first if none matches.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGidenEDokuman(string No)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (var _erpSistem = authResult.ErpSistem)
            {
                using (var _erp = authResult.Erp)
                {
                    // FirstOrDefault takes the first match with no ordering; a missing document
                    // gives a bad request before any e-invoice row is created.
                    var nttBelge = _erp.Belgeler
                        .Where(b => b.No == No && b.SirketKodu == authResult.Company.SirketKodu)
                        .FirstOrDefault();
                    if (nttBelge == null)
                    {
                        return BadRequest("Belge bulunamadı. Lütfen geçerli bir belge id'si giriniz.");
                    }

                    // Holds the XML to render; it stays null for a newly created row, which forces
                    // the integrator or local generation paths below.
                    byte[] blobXmlObj = null;
                    // Matches on number, company and a profile equal to the document's scenario
                    // text. If the scenario text differs from an existing row's profile, a second
                    // row with a new UUID is created.
                    var nttFatura = _erp.Efaturalar
                        .Where(e => e.FaturaNo == nttBelge.No && e.SirketKodu == authResult.Company.SirketKodu && e.ProfileID == nttBelge.EfaturaSenaryoText)
                        .FirstOrDefault();
                    if (nttFatura == null)
                    {
                        // A new row gets a fresh GUID as UUID, takes amounts and type from the
                        // document, and has no XML yet.
                        nttFatura = new Efaturalar
                        {
                            UUID = Guid.NewGuid().ToString(),
                            ProfileID = nttBelge.EfaturaSenaryoText,
                            TarihSaat = DateTime.Now,
                            IssueDate = nttBelge.Tarih,
                            TaxInclusiveAmount = nttBelge.GenelToplam,
                            TaxExclusiveAmount = nttBelge.Net,
                            FaturaNo = nttBelge.No,
                            SirketKodu = authResult.Company.SirketKodu,
                            InvoiceTypeCode = nttBelge.EfaturaTipiText,
                            Earsiv = nttBelge.Earsivfatura,
                            XmlUbl = null
                        };
                        // Recipient tax number comes from TckNo when SirketTuru is 0 and from
                        // VergiNo otherwise. If no matching account exists, both recipient fields
                        // stay unset.
                        var nttCari = _erp.Cariler.Where(c => c.CariId == nttBelge.CariId).FirstOrDefault();
                        if (nttCari != null)
                        {
                            nttFatura.AliciVkno = nttCari.SirketTuru == 0 ? nttCari.TckNo : nttCari.VergiNo;
                            nttFatura.AliciUnvani = nttCari.Adi;
                        }
                        _erp.Efaturalar.Add(nttFatura);
                        // Saved at once, so the row and its UUID persist even if a later
                        // integrator call or generation step fails.
                        _erp.SaveChanges();
                    }
                    else
                    {
                        blobXmlObj = nttFatura.XmlUbl;
                    }

                    // The prefix below is 3 when the document is flagged e-archive or the row's
                    // profile is "EARSIVFATURA", and 2 otherwise, unlike the 1 used for incoming
                    // invoices.
                    var entegrator = new EfaturaSmart();

                    // PDF ve XML: İlk olarak entegratör üzerinden çekmeyi dene.
                    // Entegratörden sonuç gelmezse local fallback (CreateUblEfaturaQuantum) kullan.
                    int fallbackPrefix = nttBelge.Earsivfatura == true || nttFatura.ProfileID == "EARSIVFATURA" ? 3 : 2;
                    // Integrator calls are made only when both the integrator username and
                    // password are non-empty. Otherwise the stored XML or local generation is used
                    // directly.
                    bool entegratorConfigured = !string.IsNullOrEmpty(authResult.Company.EntegratorKullaniciAdi)
                        && !string.IsNullOrEmpty(authResult.Company.EntegratorSifre);
                    if (entegratorConfigured && nttFatura != null)
                    {
                        var pdfResult = entegrator.GetInvoiceFile(authResult.Company, fallbackPrefix, nttFatura.UUID, "PDF");
                        // Same acceptance test as for incoming invoices: a usable PDF is returned
                        // as is, and anything else falls through.
                        if (pdfResult != null && !pdfResult.hata && pdfResult.Data != null && pdfResult.Data.Length > 0)
                        {
                            return Ok(pdfResult.Data);
                        }

                        // Fetches XML only when none is stored. A usable result is cached and
                        // saved; an error or empty result is ignored and leads to local
                        // generation.
                        if (blobXmlObj == null)
                        {
                            var xmlResult = entegrator.GetInvoiceFile(authResult.Company, fallbackPrefix, nttFatura.UUID, "XML");
                            if (xmlResult != null && !xmlResult.hata && xmlResult.Data != null && xmlResult.Data.Length > 0)
                            {
                                blobXmlObj = xmlResult.Data;
                                nttFatura.XmlUbl = blobXmlObj;
                                _erp.SaveChanges();
                            }
                        }
                    }

                    // Generates the UBL locally when neither the row nor the integrator supplied
                    // XML, passing both contexts, the scenario, invoice number, UUID and document
                    // id.
                    if (blobXmlObj == null)
                    {
                        var ublResult = entegrator.CreateUblEfaturaQuantum(
                            authResult.Company,
                            authResult.ErpSistem,
                            authResult.Erp,
                            nttBelge.EfaturaSenaryoText,
                            nttFatura.FaturaNo,
                            nttFatura.UUID,
                            nttBelge.BelgeId,
                            true);

                        if (ublResult.hata)
                        {
                            return BadRequest(ublResult.mesaj);
                        }

                        // The generated UBL arrives as a string; it is stored as UTF-8 bytes so it
                        // matches XML fetched from the integrator.
                        blobXmlObj = System.Text.Encoding.UTF8.GetBytes(ublResult.Data);
                        nttFatura.XmlUbl = blobXmlObj;
                        _erp.SaveChanges();
                    }

                    string xmlContent = System.Text.Encoding.UTF8.GetString(blobXmlObj);
                    // Renders the PDF from the XML with the row's UUID and invoice number; nothing
                    // is saved after this step.
                    byte[] bb = IrsaliyeController.PdfSharpConvertFatura(xmlContent, nttFatura.UUID, false, 1, nttFatura.FaturaNo);

                    return Ok(bb);
                }
            }
        }

        /// <summary>
        /// Lists stored incoming invoices of the company whose IssueDate falls within the given
        /// days, both days included.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGelenFaturalar(string baslangicTarih, string bitisTarih)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (var _erpSistem = authResult.ErpSistem)
            {
                using (var _erp = authResult.Erp)
                {
                    try
                    {
                        // DateTime.Parse uses the current culture, so the accepted date formats
                        // depend on server settings; a parse failure reaches the outer catch.
                        DateTime baslangic = DateTime.Parse(baslangicTarih).Date;
                        // Moves the end to the last tick of the end day. Day D becomes D plus one
                        // day minus one tick, 23:59:59.9999999 of D, so invoices issued at any
                        // time on D are included.
                        DateTime bitis = DateTime.Parse(bitisTarih).Date.AddDays(1).AddTicks(-1);
                        // Projects only the listed columns, so the query loads no other invoice
                        // fields.
                        var faturalar = _erp.EfaturalarGelen
                            .Where(x => x.SirketKodu == authResult.Company.SirketKodu
                                     && x.IssueDate >= baslangic
                                     && x.IssueDate <= bitis)
                            .Select(ef => new
                            {
                                ef.InvoiceTypeCode,
                                ef.UUID,
                                ef.TaxInclusiveAmount,
                                ef.TaxExclusiveAmount,
                                ef.IssueDate,
                                ef.GonderenVkno,
                                ef.GonderenUnvani,
                                ef.FaturaNo,
                                ef.CurrencyCode,
                                ef.YoneticiOnayi,
                                ef.YoneticiOnaylayan,
                                ef.YoneticiOnayTarihi
                            })
                            .ToList();
                        List<EFaturalarViewModel> list = new List<EFaturalarViewModel>();
                        foreach (var item in faturalar)
                        {
                            try
                            {
                                // A null amount becomes 0, a null approval flag becomes false and
                                // a null approver becomes an empty string. The approval date stays
                                // nullable.
                                var model = new EFaturalarViewModel
                                {
                                    InvoiceTypeCode = item.InvoiceTypeCode,
                                    UUID = item.UUID,
                                    VergiDahilFiyat = item.TaxInclusiveAmount.GetValueOrDefault(),
                                    VergiHaricFiyat = item.TaxExclusiveAmount.GetValueOrDefault(),
                                    TarihSaat = item.IssueDate,
                                    GonderenVkno = item.GonderenVkno,
                                    GonderenUnvan = item.GonderenUnvani,
                                    InvoiceNo = item.FaturaNo,
                                    DovizTuru = item.CurrencyCode,
                                    Onaylandi = item.YoneticiOnayi.GetValueOrDefault(),
                                    OnaylamaTarihi = item.YoneticiOnayTarihi,
                                    Onaylayan = item.YoneticiOnaylayan ?? "",

                                };
                                list.Add(model);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                        return Ok(list);
                    }
                    catch (Exception ex)
                    {
                        // Every failure, including an unparseable date, yields the same fixed
                        // message; exception details are not returned.
                        return BadRequest("Veri Getirme Hatası");
                    }
                }
            }
        }

        /// <summary>
        /// Asks the integrator for incoming documents issued in the date range and stores those not
        /// yet recorded.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGelenFaturalarGibSorgula(string baslangicTarih, string bitisTarih)
        {
            
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            using (var _erpSistem = authResult.ErpSistem)
            {
                using (var _erp = authResult.Erp)
                {
                    try
                    {
                        DateTime baslangic = DateTime.Parse(baslangicTarih).Date;
                        DateTime bitis = DateTime.Parse(bitisTarih).Date.AddDays(1).AddTicks(-1);

                        var entegrator = new EfaturaSmart();
                        // Sends company, user and the same inclusive day range as the listing
                        // endpoint; the result carries an error flag, a message and the documents.
                        var result = entegrator.KontroletYenileriAl(authResult.Company, authResult.User, baslangic, bitis);
                        entegrator = null;
                        if (result.hata == false)
                        {
                            // A null or empty list returns a plain success with no body.
                            if (result.Data == null || result.Data.Count() == 0)
                            {
                                return Ok();
                            }

                            foreach (ResponseDocument fatura in result.Data)
                            {
                                 // Deduplicates by UUID alone, without a company filter, and runs
                                 // one count query per returned document.
                                 var invoiceCounter = _erp.EfaturalarGelen.Where(k => k.UUID == fatura.document_uuid);
                                if (invoiceCounter.Count() == 0)
                                {
                                    var yeniFaturaKaydi = new ErpEntityLibrary.EfaturalarGelen();
                                    yeniFaturaKaydi.destinationUrn = fatura.source_urn;
                                    yeniFaturaKaydi.GonderenVkno = fatura.source_id;
                                    yeniFaturaKaydi.GonderenUnvani = fatura.source_title;
                                    yeniFaturaKaydi.ProfileID = fatura.document_profile;
                                    yeniFaturaKaydi.UUID = fatura.document_uuid;
                                    yeniFaturaKaydi.Yazdirildi = false;
                                    yeniFaturaKaydi.Okundu = false;
                                    yeniFaturaKaydi.Kaydedildi = false;
                                    yeniFaturaKaydi.HariciYollaIptalEdildi = false;
                                    // Stores the company code taken from the authentication result
                                    // itself, not from its Company object.
                                    yeniFaturaKaydi.SirketKodu = authResult.SirketKodu;
                                    // Convert.ToDateTime follows the current culture. A failure
                                    // here aborts the loop through the outer catch, while
                                    // documents saved on earlier iterations stay saved.
                                    yeniFaturaKaydi.IssueDate = Convert.ToDateTime(fatura.document_issue_date);
                                    yeniFaturaKaydi.InvoiceTypeCode = fatura.document_type_code;
                                    yeniFaturaKaydi.CurrencyCode = fatura.currency_code;
                                    yeniFaturaKaydi.AliciUnvani = fatura.destination_title;
                                    yeniFaturaKaydi.FaturaNo = fatura.document_id;
                                    try
                                    {
                                        // Replaces "." with "," before converting under the
                                        // current culture. "1250.50" becomes "1250,50", which
                                        // reads as 1250.50 where the comma is the decimal
                                        // separator. Any failure, including a null value, leaves
                                        // the amount unset.
                                        yeniFaturaKaydi.PayableAmount = Convert.ToDecimal(fatura.invoice_total.Replace(".", ","));
                                    }
                                    catch { }
                                    try
                                    {
                                        yeniFaturaKaydi.TaxExclusiveAmount = Convert.ToDecimal(fatura.taxExlusiveAmount.Replace(".", ","));
                                    }
                                    catch { }
                                    try
                                    {
                                        yeniFaturaKaydi.TaxInclusiveAmount = Convert.ToDecimal(fatura.taxInclusiveAmount.Replace(".", ","));
                                    }
                                    catch { }
                                    // Joins the notes with a newline after each, so two notes "a"
                                    // and "b" give "a\nb\n"; null notes give an empty string.
                                    string notlar = "";
                                    if (fatura.notes != null)
                                    {
                                        foreach (var note in fatura.notes)
                                        {
                                            notlar += note + "\n";
                                        }
                                    }
                                    yeniFaturaKaydi.Aciklamalar = notlar;
                                    yeniFaturaKaydi.EnvelopeUUID = fatura.envelope_uuid;
                                    yeniFaturaKaydi.TarihSaat = Convert.ToDateTime(fatura.system_creation_time);
                                    yeniFaturaKaydi.DosylarVar = false;
                                    _erp.EfaturalarGelen.Add(yeniFaturaKaydi);
                                    // Saves per document, so each insert is committed on its own
                                    // and a later failure does not undo earlier ones.
                                    _erp.SaveChanges();
                                }

                            }
                        }
                        else
                        {
                            if (result.hata == true)
                            {
                                // An integrator error is returned as a bad request carrying the
                                // integrator's own message.
                                return BadRequest(result.mesaj);
                            }
                        }
                        return Ok();
                    }
                    catch (Exception ex)
                    {
                        // Any exception, such as an unparseable date or a failed save, yields the
                        // same fixed message.
                        return BadRequest("Veri Getirme Hatası");
                    }
                }
            }
        }
    }
}
