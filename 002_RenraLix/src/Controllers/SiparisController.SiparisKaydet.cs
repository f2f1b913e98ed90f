/*
 * Saves a sales or purchase order (Siparisler) with its lines (SiparisDetaylari) from a mobile
 * request, creating it when Id is 0 and otherwise rewriting the existing order of the caller's
 * company. After authentication, the header is resolved and filled in: customer, warehouse, a
 * number that includes the warehouse name, device label, dates and the salesperson. The header is
 * saved first to obtain SiparisId. Old lines and their serial and option records are then deleted
 * and every line is rebuilt, including cascaded discounts, VAT, withholding and option surcharges.
 * The accumulated totals are written back to the header, a log entry is added, and everything
 * commits in one database transaction.
 */
using RenraLix.Helpers;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using NReco.PdfGenerator;
using System.Data;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using DevExpress.XtraReports.UI;
using System.Data.Common;
using Newtonsoft.Json;
using ErpEntityLibrary;

namespace RenraLix.Controllers
{
    public partial class SiparisController : ApiController
    {

        /// <summary>
        /// Returns the order's SiparisId on success, or BadRequest with a Turkish message for
        /// validation failures and for any exception caught inside the transaction.
        /// </summary>
        public IHttpActionResult CreateOrUpdateSiparis([FromBody] TeklifSiparisModel request)
        {
            // Authentication also supplies the ERP and system contexts, the company, the user and
            // the user's department codes used throughout the method.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }
            
            int retval = 0;
            
            // The number is checked before any database work, because it is later embedded with
            // the warehouse name and compared with the module's running counter.
            if (string.IsNullOrWhiteSpace(request.No))
            {
                return BadRequest("Lütfen geçerli bir belge numarası giriniz.");
            }
            
            // Both contexts and the transaction are disposed at the end of this block. Any return
            // inside it that is not preceded by Commit leaves the transaction uncommitted, so its
            // pending work is discarded when it is disposed.
            using (var _Sistem = authResult.ErpSistem)
            using (var _Erp = authResult.Erp)
            using (var transaction = _Erp.Database.BeginTransaction())
            {
                try
                {
                    // sirket is dereferenced later for SirketKodu without a null check. The
                    // payment type may be null, in which case Vade stays as parsed from the
                    // request.
                    var sirket = _Erp.Sirketler.Where(x => x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    var odemeTipi = _Erp.OdemeTipleri.Where(a => a.ID == request.OdemeTipId).FirstOrDefault();
                     
                    Siparisler belge;
                    // A non-zero Id means update. The lookup also filters on the company code, so
                    // an order id from another company is treated as not found.
                    if (request.Id != 0)
                    { 
                        belge = _Erp.Siparisler.Where(x => x.SiparisId == request.Id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault(); 

                        if (belge == null)
                        {
                            return BadRequest("Seçilen siparis bulunamadı. Lütfen geçerli bir siparis seçin.");
                        }

                        // For each existing line that carries a serial number record, its option
                        // rows and the serial record are marked for deletion. The lines themselves
                        // are removed further down, where the context is in update mode.
                        var eskiKalemler = _Erp.SiparisDetaylari.Where(x => x.SiparisId == request.Id).ToList();
                        eskiKalemler.ForEach(item =>
                        { 
                            if (item.MalzemeSeriNoId != null && item.MalzemeSeriNoId > 0)
                            {
                                var ozellikkopya = _Erp.MalzemeSeriNumaraOzellikOpsiyon.Where(x => x.MalzemeSeriNoId == item.MalzemeSeriNoId).ToList();
                                _Erp.MalzemeSeriNumaraOzellikOpsiyon.RemoveRange(ozellikkopya);

                                var seriKayit = _Erp.MalzemeSeriNumaralari.Where(x => x.Id == (item.MalzemeSeriNoId)).FirstOrDefault();
                                if (seriKayit != null)
                                {
                                    _Erp.MalzemeSeriNumaralari.Remove(seriKayit);
                                }
                            }
                        });

                        // Only the editor fields are touched on update; the original creator and
                        // creation time are kept.
                        belge.DuzeltmeZamani = DateTime.Now;
                        belge.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        belge.DuzeltenKullaniciId = authResult.User.ID;
                    }
                    else
                    {
                        belge = new Siparisler();
                        belge.EklemeZamani = DateTime.Now;
                        belge.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        belge.EkleyenKullaniciId = authResult.User.ID;
                    }

                    belge.BelgeNo = "Aktarım";
                    var tur = request.Turu;
                    belge.Turu = tur;
                    // The customer must belong to the caller's company. CariId is assigned before
                    // the check, but a missing customer returns before anything is saved.
                    var cari = _Erp.Cariler.Where(c => c.CariId == request.CariId && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    belge.CariId = request.CariId;
                    if (cari == null)
                    {
                        return BadRequest("Cari bulunamadı. Lütfen geçerli bir cari seçiniz.");
                    }

                    // Only Turu 2 takes the sales branch. Every other type uses the warehouse the
                    // request names.
                    var isSatis = tur == 2;
                    // Default warehouse search, in order: code "101"; then a name containing "ana
                    // depo" but not "restoran" (trimmed, case-insensitive); then RehberSira 1;
                    // then the company's first warehouse. Each step runs only if the previous one
                    // found nothing.
                    var ambar = _Erp.MalzemeAmbarlari
                        .Where(a => a.SirketKodu == authResult.Company.SirketKodu && a.AmbarKodu == "101")
                        .FirstOrDefault();
                    if (ambar == null)
                    {
                        ambar = _Erp.MalzemeAmbarlari
                            .Where(a => a.SirketKodu == authResult.Company.SirketKodu
                                        && a.Adi != null
                                        && a.Adi.Trim().ToLower().Contains("ana depo")
                                        && !a.Adi.Trim().ToLower().Contains("restoran"))
                            .FirstOrDefault();
                    }
                    if (ambar == null)
                    {
                        ambar = _Erp.MalzemeAmbarlari
                            .Where(a => a.SirketKodu == authResult.Company.SirketKodu && a.RehberSira == 1)
                            .FirstOrDefault();
                    }
                    if (ambar == null)
                    {
                        ambar = _Erp.MalzemeAmbarlari
                            .Where(a => a.SirketKodu == authResult.Company.SirketKodu)
                            .FirstOrDefault();
                    }
                    MalzemeAmbarlari ambarEntity = null;
                    // On the sales path the request's AmbarId and AmbarKodu are overwritten with
                    // the default warehouse, so the values the client sent are ignored. Those
                    // request fields later drive belge.AmbarId and the per-line fallback lookups.
                    if (isSatis && ambar != null)
                    {
                        ambarEntity = ambar;
                        request.AmbarId = ambar.ID;
                        request.AmbarKodu = ambar.AmbarKodu;
                    }
                    else
                    {
                        // On the other path the warehouse is found by request.AmbarId without a
                        // company filter. Only when that fails is it looked up by the trimmed
                        // AmbarKodu within the company.
                        ambarEntity = _Erp.MalzemeAmbarlari.Where(a => a.ID == request.AmbarId).FirstOrDefault();
                        if (ambarEntity == null && !string.IsNullOrWhiteSpace(request.AmbarKodu))
                        {
                            var kod = request.AmbarKodu.Trim();
                            ambarEntity = _Erp.MalzemeAmbarlari
                                .Where(a => a.SirketKodu == authResult.Company.SirketKodu && a.AmbarKodu == kod)
                                .FirstOrDefault();
                        }
                    }

                    string ambarAdi = "";
                    // The text embedded into the number comes from different sources. For sales it
                    // is the request's AmbarAdi, else the customer's name, else the customer's
                    // code. Otherwise it is the resolved warehouse's name, else its code, else the
                    // raw AmbarKodu. If none is found it stays empty.
                    if (isSatis)
                    {
                        if (!string.IsNullOrWhiteSpace(request.AmbarAdi))
                        {
                            ambarAdi = request.AmbarAdi.Trim();
                        }
                        else if (!string.IsNullOrWhiteSpace(cari.Adi))
                        {
                            ambarAdi = cari.Adi.Trim();
                        }
                        else if (!string.IsNullOrWhiteSpace(cari.Kodu))
                        {
                            ambarAdi = cari.Kodu.Trim();
                        }
                    }
                    else if (ambarEntity != null)
                    {
                        ambarAdi = !string.IsNullOrWhiteSpace(ambarEntity.Adi) ? ambarEntity.Adi.Trim() : (ambarEntity.AmbarKodu ?? "").Trim();
                    }
                    else if (!string.IsNullOrWhiteSpace(request.AmbarKodu))
                    {
                        ambarAdi = request.AmbarKodu.Trim();
                    }

                    // The stored number is built from the client's number and ambarAdi. The
                    // uniqueness check below uses this combined value, not request.No.
                    string finalNo = EmbedAmbarIntoSiparisNo(request.No, ambarAdi);

                    // The same type and company may not reuse a number. Excluding SiparisId equal
                    // to request.Id lets an update keep its own number. For a new order (Id 0)
                    // this excludes nothing real.
                    bool noExists = _Erp.Siparisler.Any(x => x.No == finalNo
                                    && x.Turu == (int)request.Turu
                                    && x.SirketKodu == authResult.Company.SirketKodu
                                    && x.SiparisId != request.Id);
                    if (noExists)
                    {
                        return BadRequest("Bu sipariş numarası zaten kullanılıyor. Lütfen farklı bir numara giriniz.");
                    }

                    belge.No = finalNo;  
                    belge.Maliyet = 0;
                    try
                    {
                        // Non-positive rate or currency falls back to 1, so the division by
                        // DovizKuru near the end has a positive divisor.
                        belge.DovizKuru = request.DovizKuru > 0 ? request.DovizKuru : 1;
                        belge.DovizTuru = request.DovizTuru > 0 ? request.DovizTuru : (short)1;
                    }
                    catch
                    {
                        belge.DovizKuru = 1;
                        belge.DovizTuru = 1;
                    }
                    belge.Durumu = 0;
                    belge.EkKdv = 0;
                    belge.GizliBelge = request.GizliBelge;
                    belge.Aciklama = (request.Aciklama ?? "").Trim();
                    string headerModel = "";
                    try
                    {
                        // HttpContext.Current can be null outside an ASP.NET request; the
                        // null-conditional chain then yields "". Headers are tried in the listed
                        // order and the first one present wins.
                        var httpReq = HttpContext.Current?.Request;
                        var modelValue = httpReq?.Headers["CihazModeli"]
                                         ?? httpReq?.Headers["CihazAdi"]
                                         ?? httpReq?.Headers["Cihaz"]
                                         ?? httpReq?.Headers["Model"]
                                         ?? httpReq?.Headers["Device-Model"]
                                         ?? httpReq?.Headers["Device-Name"]
                                         ?? httpReq?.Headers["X-Device-Model"]
                                         ?? httpReq?.Headers["X-Cihaz-Modeli"]
                                         ?? httpReq?.Headers["X-Device-Name"]
                                         ?? "";
                        // An Ozelkod sent in the body takes precedence over any device header. Any
                        // exception here leaves headerModel empty.
                        var fieldModel = request.Ozelkod;
                        if (!string.IsNullOrWhiteSpace(fieldModel))
                        {
                            headerModel = fieldModel.Trim();
                        }
                        else if (!string.IsNullOrWhiteSpace(modelValue))
                        {
                            headerModel = modelValue.Trim();
                        }
                    }
                    catch
                    {
                    }
                    belge.GenelIskTutar1 = 0;
                    belge.GenelIsk1 = 0;
                    belge.TevfikatTutar = 0;
                    belge.AmbarId = request.AmbarId;
                    belge.Durumu = 0;
                    belge.Onaylandi = false;
                    belge.YonetimOnayladi = false;
                    belge.Onaylayan = null;
                    belge.OnayTarihi = null;
                    belge.Masraf = 0;
                    // The label is cut to 50 characters. For example, a 63-character model name
                    // keeps its first 50. With no value, the fixed text "Mobil Cihaz" is stored.
                    if (!string.IsNullOrWhiteSpace(headerModel))
                    {
                        belge.Ozelkod = headerModel.Length > 50 ? headerModel.Substring(0, 50) : headerModel;
                    }
                    else
                    {
                        belge.Ozelkod = "Mobil Cihaz";
                    }
                    belge.BelgeNo = "Aktarım";
                    belge.SirketKodu = sirket.SirketKodu;
                    // DateTime.Parse throws on a missing or badly formatted Tarih or Vade. The
                    // outer catch then rolls back and returns the exception message.
                    belge.Tarih = DateTime.Parse(request.Tarih);
                    belge.MiktarBrutKg = 0;
                    belge.MiktarNetKg = 0;
                    belge.MiktarHacimDs = 0;
                    belge.CariSubeId = 0;
                    belge.Vade = DateTime.Parse(request.Vade);
                    // The alphabetically first department code of the user is used. If the user
                    // has none, this is null.
                    belge.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    belge.PlasiyerId = request.PlasiyerId;
                    // When no salesperson is sent (null or 0), a non-admin user who has mobile
                    // representative use enabled and a non-zero representative id gets that id.
                    if (belge.PlasiyerId == null || belge.PlasiyerId == 0)
                    {
                        if (authResult.User.AdminYetki == false && authResult.User.MobilTemsilciId != 0 && authResult.User.MobilTemsilciKullanimi == true)
                        {
                            belge.PlasiyerId = authResult.User.MobilTemsilciId;
                        }
                    }
                    
                    // A known payment type overrides the request's Vade. For example, Tarih plus a
                    // Gun of 30 gives a due date 30 days after the order date. This throws if
                    // Tarih or Gun is null.
                    if (odemeTipi != null)
                    {
                        belge.Vade = belge.Tarih.Value.AddDays((int)odemeTipi.Gun.Value);
                        belge.OdemeTipId = odemeTipi.ID;
                    }

                    // A new header is added here. On update the entity is marked Modified, and all
                    // its old lines, plus any serial records of those lines, are deleted so that
                    // the request's lines fully replace them.
                    if (belge.SiparisId == 0)
                    {
                        authResult.Erp.Siparisler.Add(belge);
                    }
                    else
                    {
                        var siparisEntity = _Erp.Entry(belge);
                        siparisEntity.State = System.Data.Entity.EntityState.Modified;
                         
                        var eskiKalemler = _Erp.SiparisDetaylari.Where(x => x.SiparisId == belge.SiparisId).ToList();

                        foreach (var eski in eskiKalemler)
                        {
                            if (eski.MalzemeSeriNoId != null && eski.MalzemeSeriNoId.Value > 0)
                            {
                                var ozellikListesi = _Erp.MalzemeSeriNumaraOzellikOpsiyon
                                    .Where(x => x.MalzemeSeriNoId == eski.MalzemeSeriNoId.Value)
                                    .ToList();
                                _Erp.MalzemeSeriNumaraOzellikOpsiyon.RemoveRange(ozellikListesi);

                                var seriKayit = _Erp.MalzemeSeriNumaralari
                                    .Where(x => x.Id == eski.MalzemeSeriNoId.Value)
                                    .FirstOrDefault();
                                if (seriKayit != null)
                                {
                                    _Erp.MalzemeSeriNumaralari.Remove(seriKayit);
                                }
                            }
                        }

                        _Erp.SiparisDetaylari.RemoveRange(eskiKalemler);
                    }

                    // This save runs before the lines are built because it assigns SiparisId to a
                    // new header. Each line copies that id; without the save a new order's lines
                    // would carry 0.
                    _Erp.SaveChanges();
                     
                    // This fetches the next number the module would hand out for this order type.
                    // It is advanced only when the client actually used it (matching the trimmed
                    // request.No, not the warehouse-embedded number), so hand-typed numbers do not
                    // consume the counter.
                    var bastakiNo = Erp.YeniKayitNumarasiGetir(Erp.Modul.Siparis, (int)request.Turu, authResult.Company.SirketKodu, _Erp, _Sistem);
                     
                    if (bastakiNo == request.No.Trim())
                    {
                        Erp.YeniKayitNumaraArtir(Erp.Modul.Siparis, (int)request.Turu, authResult.Company.SirketKodu, _Erp, _Sistem);
                    }

                    // These accumulate the line values and become the header totals after the
                    // loop.
                    decimal toplamBrut = 0; 
                    decimal IskTutari = 0; 
                    decimal toplamNet = 0;
                    decimal toplamKdv = 0;
                    decimal toplamTevfikatTutari = 0;
                
                    // One row per currency type, holding the company's most recent sales and
                    // purchase rate by Tarih. A missing rate becomes 1. Option surcharges below
                    // are converted with these rates.
                    var allDovizKurlari = _Erp.Dovizturleri.Select(doviz => new
                    {
                        doviz.DovizTuru,
                        SatisKuru = _Erp.DovizKurlari.Where(kur => kur.DovizTuru == doviz.DovizTuru && kur.SirketKodu == authResult.Company.SirketKodu).OrderByDescending(kur => kur.Tarih).Select(kur => kur.SatisKuru).FirstOrDefault() ?? 1,
                        AlisKuru = _Erp.DovizKurlari.Where(kur => kur.DovizTuru == doviz.DovizTuru && kur.SirketKodu == authResult.Company.SirketKodu).OrderByDescending(kur => kur.Tarih).Select(kur => kur.AlisKuru).FirstOrDefault() ?? 1
                    }).ToList();

                    // Every line in the request becomes a new detail row. Nothing is matched
                    // against old rows, since those were deleted above.
                    foreach (var kalem in request.Detaylar)
                    {
                        var siparisDetay = new SiparisDetaylari();
                        siparisDetay.TeknikServisMalzemeId = kalem.TeknikServisMalzemeId;
                        // malzeme is looked up but not read further down the loop.
                        var malzeme = _Erp.Malzemeler.Where(x => x.MalzemeId == kalem.MalzemeId).FirstOrDefault();
                        var _isk1 = kalem.Isk1;
                        decimal _isk2 = 0;
                        try { _isk2 = kalem.Isk2; } catch { }
                        decimal _isk3 = 0;
                        try { _isk3 = kalem.Isk3; } catch { }
                        decimal _isk4 = 0;
                        decimal _isk5 = 0;

                        // Line warehouse lookup order: the line's own AmbarKodu in the company;
                        // then the header's AmbarId if its RehberSira is 1; then the header's
                        // AmbarId alone. If all three miss, the line gets code "0" and the header
                        // AmbarId becomes 1. Because belge.AmbarId is reassigned on each line, the
                        // last line decides the header's final value.
                        var varYok = _Erp.MalzemeAmbarlari
                            .Where(a => a.AmbarKodu == kalem.AmbarKodu && a.SirketKodu == sirket.SirketKodu)
                            .FirstOrDefault();

                        if (varYok == null)
                        {
                            varYok = _Erp.MalzemeAmbarlari
                                .Where(a => a.RehberSira == 1 && a.SirketKodu == sirket.SirketKodu && a.ID == request.AmbarId)
                                .FirstOrDefault();
                        }

                        if (varYok == null)
                        {
                            varYok = _Erp.MalzemeAmbarlari
                                .Where(a => a.SirketKodu == sirket.SirketKodu && a.ID == request.AmbarId)
                                .FirstOrDefault();
                        }

                        if (varYok != null)
                        {
                            siparisDetay.AmbarKodu = varYok.AmbarKodu;
                            belge.AmbarId = varYok.ID;
                        }
                        else
                        {
                            siparisDetay.AmbarKodu = "0";
                            belge.AmbarId = 1;
                        }
                        siparisDetay.MalzemeId = kalem.MalzemeId;
                        siparisDetay.Tarih = belge.Tarih;
                        siparisDetay.No = belge.No;
                        // SiparisId is valid here even for a new order, because the header was
                        // saved above.
                        siparisDetay.SiparisId = belge.SiparisId;
                        siparisDetay.BolumKodu = belge.BolumKodu; 
                        siparisDetay.Miktar = kalem.Miktar;
                        siparisDetay.Brm = kalem.Brm;
                        siparisDetay.BrmCarpani = kalem.BrmCarpan;
                        siparisDetay.BrmFiyati = kalem.BrmFiyati;
                        // AnaMiktari is the quantity in the base unit. For example, Miktar 3 with
                        // BrmCarpan 12 gives 36.
                        siparisDetay.AnaMiktari = siparisDetay.Miktar * kalem.BrmCarpan;
                        siparisDetay.KdvOran = kalem.KdvOran;
                        siparisDetay.BrmSira = kalem.BrmSira;
                        siparisDetay.Aciklama = kalem.Aciklama;

                        siparisDetay.Brut = siparisDetay.Miktar * siparisDetay.BrmFiyati;
                        siparisDetay.EkKdv = 0; 
                        siparisDetay.KayitTarihi = DateTime.Now; 
                        siparisDetay.GerceklesenMiktar = decimal.Zero;
                        siparisDetay.GerceklesenAnaMiktar = decimal.Zero;

                        siparisDetay.PlasiyerId = belge.PlasiyerId;

                        // Durumu was set to 0 above, so the else branch is the one taken. Turu 1
                        // gets -1 and every other type gets 1.
                        if (belge.Durumu != 0)
                        {
                            siparisDetay.GirisCikisKodu = 0;
                        }
                        else
                        {
                            if (belge.Turu == 1)
                            {
                                siparisDetay.GirisCikisKodu = -1;
                            }
                            else
                            {
                                siparisDetay.GirisCikisKodu = 1;
                            }
                        }

                        siparisDetay.Isk1 = _isk1;
                        // Discounts cascade: each percentage applies to what is left after the
                        // previous ones. For example, Brut 100 (2 × 50), Isk1 10 gives 10, and
                        // Isk2 5 gives 90 / 100 × 5 = 4.5. Isk4 and Isk5 are always 0 here.
                        try
                        {
                            siparisDetay.Isk1Tutar = (siparisDetay.Brut / 100) * _isk1;
                        }
                        catch
                        {
                            siparisDetay.Isk1Tutar = 0;
                        }

                        siparisDetay.Isk2 = _isk2;
                        try
                        {
                            // A later discount is computed only while the remaining amount is
                            // positive. Once earlier discounts reach 100% or more, the later ones
                            // become 0 instead of adding further.
                            if ((siparisDetay.Brut - siparisDetay.Isk1Tutar) > 0)
                            {
                                siparisDetay.Isk2Tutar = ((siparisDetay.Brut - siparisDetay.Isk1Tutar) / 100) * _isk2;
                            }
                            else
                            {
                                siparisDetay.Isk2Tutar = 0;
                            }

                        }
                        catch
                        {
                            siparisDetay.Isk2Tutar = 0;
                        }

                        siparisDetay.Isk3 = _isk3;
                        try
                        {
                            if ((siparisDetay.Brut - siparisDetay.Isk1Tutar - siparisDetay.Isk2Tutar) > 0)
                            {
                                siparisDetay.Isk3Tutar = ((siparisDetay.Brut - siparisDetay.Isk1Tutar - siparisDetay.Isk2Tutar) / 100) * _isk3;
                            }
                            else
                            {
                                siparisDetay.Isk3Tutar = 0;
                            }
                        }
                        catch
                        {
                            siparisDetay.Isk3Tutar = 0;
                        }

                        siparisDetay.Isk4 = _isk4;
                        try
                        {
                            if ((siparisDetay.Brut - siparisDetay.Isk1Tutar - siparisDetay.Isk2Tutar - siparisDetay.Isk3Tutar) > 0)
                            {
                                siparisDetay.Isk4Tutar = ((siparisDetay.Brut - siparisDetay.Isk1Tutar - siparisDetay.Isk2Tutar - siparisDetay.Isk3Tutar) / 100) * _isk4;
                            }
                            else
                            {
                                siparisDetay.Isk4Tutar = 0;
                            }
                        }
                        catch
                        {
                            siparisDetay.Isk4Tutar = 0;
                        }

                        siparisDetay.Isk5 = _isk5;
                        try
                        {
                            if ((siparisDetay.Brut - siparisDetay.Isk1Tutar - siparisDetay.Isk2Tutar - siparisDetay.Isk3Tutar - siparisDetay.Isk4Tutar) > 0)
                            {
                                siparisDetay.Isk5Tutar = ((siparisDetay.Brut - siparisDetay.Isk1Tutar - siparisDetay.Isk2Tutar - siparisDetay.Isk3Tutar - siparisDetay.Isk4Tutar) / 100) * _isk5;
                            }
                            else
                            {
                                siparisDetay.Isk5Tutar = 0;
                            }
                        }
                        catch
                        {
                            siparisDetay.Isk5Tutar = 0;
                        }

                        siparisDetay.Isk6 = 0;
                        siparisDetay.Isk6Tutar = 0;

                        // Continuing the example, IskTutari is 14.5 and Net is 85.5.
                        siparisDetay.IskTutari = siparisDetay.Isk1Tutar + siparisDetay.Isk2Tutar + siparisDetay.Isk3Tutar + siparisDetay.Isk4Tutar + siparisDetay.Isk5Tutar;

                        siparisDetay.Net = siparisDetay.Brut - siparisDetay.IskTutari;

                        siparisDetay.Masraf = 0;
                        siparisDetay.DetayAciklama = kalem.DetayAciklama;

                        // VAT is a percentage of Net. With KdvOran 20, Kdv is 85.5 / 100 × 20 =
                        // 17.1, and GenelTutar is 102.6, computed before withholding is taken off.
                        siparisDetay.Kdv = (siparisDetay.Net / 100) * siparisDetay.KdvOran;

                        siparisDetay.GenelIsk1 = 0;
                        siparisDetay.GenelIskTutar1 = 0;
                        siparisDetay.GenelTutar = siparisDetay.Kdv + siparisDetay.Net;
                        siparisDetay.IsTanimId = 0;
                        siparisDetay.SirketKodu = sirket.SirketKodu;
                        siparisDetay.Turu = belge.Turu;
                        // The withholding defaults to 0 out of 10, so TevfikatTutar is 0 unless a
                        // code is supplied.
                        siparisDetay.TevfikatPay = 0;
                        siparisDetay.TevfikatPayda = 10;
                        siparisDetay.TevfikatTutar = 0;

                        // The line's withholding code must exist in TevkifatKodlari. The numerator
                        // comes from the request when either its numerator or denominator is
                        // non-zero, otherwise from the code's Pay. The denominator always stays
                        // 10.
                        if (!string.IsNullOrWhiteSpace(kalem.TevkifatKodu))
                        {
                            var tevkifatKodu = _Erp.TevkifatKodlari.Where(x => x.Kodu == kalem.TevkifatKodu).FirstOrDefault();

                            if (tevkifatKodu == null)
                            {
                                // Returning here skips Commit, so the header and any rows already
                                // saved in this transaction are discarded when it is disposed.
                                return BadRequest("siparis Oluşturulamadı.Lütfen geçerli bir tevfikat numarası giriniz.");
                            }
                            else
                            {
                                siparisDetay.TevkifatKodu = kalem.TevkifatKodu;

                                if (kalem.TevfikatPay != 0 || kalem.TevfikatPayda != 0)
                                {
                                    siparisDetay.TevfikatPay = kalem.TevfikatPay;
                                }
                                else
                                {
                                    siparisDetay.TevfikatPay = tevkifatKodu.Pay;
                                }
                            }
                        }

                        // Withholding is a fraction of the VAT and is subtracted from it. In the
                        // example, Pay 2 gives 17.1 × 2 / 10 = 3.42 withheld, leaving Kdv 13.68.
                        // GenelTutar keeps the earlier 102.6.
                        siparisDetay.TevfikatTutar = siparisDetay.Kdv * siparisDetay.TevfikatPay / siparisDetay.TevfikatPayda;
                        siparisDetay.Kdv = siparisDetay.Kdv - siparisDetay.TevfikatTutar;

                        try
                        {
                            // Line currency is fixed to rate 1 and type 1, so the foreign-currency
                            // unit price and total equal the local ones, whatever the header's
                            // currency is.
                            siparisDetay.DovizKuru = (decimal)1;
                            siparisDetay.DovizTuru = 1;
                            siparisDetay.DovizBirimFiyat = siparisDetay.BrmFiyati / siparisDetay.DovizKuru;
                            siparisDetay.DovizGenelTutar = siparisDetay.GenelTutar / siparisDetay.DovizKuru;
                        }
                        catch
                        {
                        }

                        try
                        {
                            // If the cast fails, the exception is swallowed and OdemeId keeps its
                            // default.
                            siparisDetay.OdemeId = (int)kalem.OdemeTipId;
                        }
                        catch { }

                        var secilenOzellikDetayIdler = new List<int>();
                        if (kalem.SecilenOzellikDetayIdler != null && kalem.SecilenOzellikDetayIdler.Any())
                        {
                            secilenOzellikDetayIdler = kalem.SecilenOzellikDetayIdler;
                        }

                        // Chosen option ids produce one new serial record per line. It is saved at
                        // once so its generated Id can be stored on the line and on each option
                        // row. The serial text combines the current second and MalzemeId, so two
                        // lines with the same material in the same second get the same text.
                        if (secilenOzellikDetayIdler.Any())
                        {
                            try
                            {
                                var seriKayit = new MalzemeSeriNumaralari
                                {
                                    SirketKodu = authResult.Company.SirketKodu,
                                    MalzemeId = kalem.MalzemeId,
                                    SeriNo = $"SER-{DateTime.Now:yyyyMMddHHmmss}-{kalem.MalzemeId}",
                                    Taslak = false
                                };
                                authResult.Erp.MalzemeSeriNumaralari.Add(seriKayit);
                                _Erp.SaveChanges();
                                siparisDetay.MalzemeSeriNoId = seriKayit.Id;

                                foreach (var ozellikDetayId in secilenOzellikDetayIdler)
                                {
                                    var secilenOzellik = _Erp.MalzemeOzellikOpsiyonSetDetayi
                                        .Where(x => x.Id == ozellikDetayId)
                                        .FirstOrDefault();

                                    if (secilenOzellik != null)
                                    {
                                        var ozellik = _Erp.MalzemeOzellikOpsiyonSetleri
                                            .Where(x => x.Id == secilenOzellik.OzellikSetId)
                                            .FirstOrDefault();

                                        // Each option's surcharge is copied into the header's
                                        // currency. It is first converted to local currency at the
                                        // source currency's rate, then divided by the target rate.
                                        // For example, ExtraFiyat 10 in a currency rated 30 gives
                                        // 300 locally, and a header currency rated 35 gives 300 /
                                        // 35 ≈ 8.571429. Non-positive rates are replaced with 1.
                                        var hedefDoviz = (short)(belge.DovizTuru ?? 1);

                                        var extraFiyatDovizTuru = secilenOzellik.ExtraFiyatDovizTuru;
                                        var sourceKur = extraFiyatDovizTuru == 1 ? 1m : (allDovizKurlari.FirstOrDefault(d => d.DovizTuru == extraFiyatDovizTuru)?.SatisKuru ?? 1m);
                                        if (sourceKur <= 0) sourceKur = 1;

                                        var extraFiyatSatis = (secilenOzellik.ExtraFiyat ?? 0) * sourceKur;
                                        var targetKurSatis = hedefDoviz == 1 ? 1m : (allDovizKurlari.FirstOrDefault(d => d.DovizTuru == hedefDoviz)?.SatisKuru ?? 1m);
                                        if (targetKurSatis <= 0) targetKurSatis = 1;
                                        var extraFiyatHedefDoviz = hedefDoviz == 1 ? extraFiyatSatis : (extraFiyatSatis / targetKurSatis);

                                        // The purchase surcharge follows the same conversion but
                                        // uses purchase rates (AlisKuru) instead of sales rates.
                                        var extraFiyatAlimDovizTuru = secilenOzellik.ExtraFiyatAlimDovizTuru;
                                        var sourceKurAlim = extraFiyatAlimDovizTuru == 1 ? 1m : (allDovizKurlari.FirstOrDefault(d => d.DovizTuru == extraFiyatAlimDovizTuru)?.AlisKuru ?? 1m);
                                        if (sourceKurAlim <= 0) sourceKurAlim = 1;

                                        var extraFiyatAlim = (secilenOzellik.ExtraFiyatAlim ?? 0) * sourceKurAlim;
                                        var targetKurAlim = hedefDoviz == 1 ? 1m : (allDovizKurlari.FirstOrDefault(d => d.DovizTuru == hedefDoviz)?.AlisKuru ?? 1m);
                                        if (targetKurAlim <= 0) targetKurAlim = 1;
                                        var extraFiyatAlimHedefDoviz = hedefDoviz == 1 ? extraFiyatAlim : (extraFiyatAlim / targetKurAlim);

                                        // The option's heading and choice are copied as text, so
                                        // the saved order keeps them even if the option set
                                        // changes later. Ids that match no option detail are
                                        // skipped.
                                        var etiketSatirKopya = new MalzemeSeriNumaraOzellikOpsiyon
                                        {
                                            OzellikOpsiyonSetId = secilenOzellik?.Id ?? 0,
                                            MalzemeSeriNoId = seriKayit.Id,
                                            OzellikSoru = ozellik?.OzellikBaslik ?? "",
                                            OzellikSecimi = secilenOzellik.Ozellik,
                                            ExtraFiyat = Math.Round(extraFiyatHedefDoviz, 6),
                                            ExtraFiyatDovizTuru = (int)hedefDoviz,
                                            ExtraFiyatAlim = Math.Round(extraFiyatAlimHedefDoviz, 6),
                                            ExtraFiyatAlimDovizTuru = (int)hedefDoviz
                                        };
                                        authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.Add(etiketSatirKopya);
                                    }
                                }

                                _Erp.SaveChanges();
                            }
                            catch
                            {
                            }
                        }

                        // Each line's values feed the header totals. The casts sit in try blocks,
                        // so a null value is skipped instead of failing the whole order.
                        authResult.Erp.SiparisDetaylari.Add(siparisDetay);
                        try { toplamBrut += (decimal)siparisDetay.Brut; }
                        catch { }
                        try { IskTutari += (decimal)siparisDetay.IskTutari; }
                        catch { }
                        try { toplamNet += (decimal)siparisDetay.Net; }
                        catch { }
                        try { toplamKdv += (decimal)siparisDetay.Kdv; }
                        catch { }
                        try { toplamTevfikatTutari += (decimal)siparisDetay.TevfikatTutar; }
                        catch { }
                    }

                    belge.Brut = toplamBrut;
                    belge.Isk = IskTutari;
                    belge.Net = toplamNet;
                    belge.Kdv = toplamKdv;
                    // The header total is Net plus the VAT after withholding, summed over all
                    // lines. It can therefore be lower than the sum of the lines' GenelTutar when
                    // withholding applies.
                    belge.GenelToplam = toplamKdv + toplamNet;
                    belge.TevfikatTutar = toplamTevfikatTutari;

                    // The foreign-currency total divides by the header rate. For example,
                    // GenelToplam 3500 with DovizKuru 35 gives 100. DovizKuru was forced positive
                    // above, so the else branch applies only if that value did not hold.
                    if (belge.DovizKuru > 0)
                    {
                        belge.DovizGenelToplam = belge.GenelToplam / belge.DovizKuru;
                    }
                    else
                    {
                        belge.DovizGenelToplam = belge.GenelToplam;
                    }

                    // This save stores the lines, the header totals and any counter change. Only
                    // after it is SiparisId final for the response and the log.
                    _Erp.SaveChanges();
                    retval = belge.SiparisId;
                    var turText = Erp.SiparisFisi_Turu_SozelGetir(belge.Turu ?? request.Turu);
                    var tarih = belge.Tarih.HasValue ? belge.Tarih.Value.ToString("dd.MM.yyyy") : "";

                    // Insert and update write different log texts and flag values. Both include
                    // the type text, the final number and the order date as dd.MM.yyyy.
                    if (request.Id == 0)
                    {
                        var aciklama = "Sipariş Ekledi." + turText + " Sipariş No : " + belge.No;
                        var aciklama1 = "Sipariş Ekledi." + turText + " Sipariş No : " + belge.No + " Tarihi: " + tarih;
                        Erp.LogEkle(aciklama, aciklama1, 5, 1, belge.SiparisId, false, false, true,
                            authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }
                    else
                    {
                        var aciklama = "Sipariş Değiştirdi." + turText + " Sipariş No : " + belge.No;
                        var aciklama1 = "Sipariş Değiştirdi." + turText + " Sipariş No : " + belge.No + " Tarihi: " + tarih;
                        Erp.LogEkle(aciklama, aciklama1, 5, 1, belge.SiparisId, false, true, false,
                            authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }

                    // Commit happens only after the log entry, so a failed log write rolls back
                    // the whole order.
                    transaction.Commit();
                }
                catch (System.Exception err)
                {
                    // A failing rollback is ignored so that the client still gets the original
                    // exception's message.
                    try { transaction.Rollback(); } catch { }
                    return BadRequest("İşlem sırasında hata oluştu: " + err.Message);
                }
            }

            // retval stays 0 only if the transaction never reached its assignment, but every such
            // path has already returned.
            return Ok(retval);
        }

    }
}
