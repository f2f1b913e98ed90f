/*
 * Creates a new quote (Teklifler) or rebuilds an existing one from a mobile request, with all
 * writes in one database transaction on the Erp context that authentication returns. The request
 * is checked for a document number unique within the company and quote type, and a customer is
 * resolved or created from a candidate record. The header is saved first so that its generated
 * TeklifId can be stamped on each detail line. Old lines and their serial-number option rows are
 * deleted, and every line in request.Detaylar is recomputed: gross, cascading percentage
 * discounts, VAT, withholding and foreign-currency amounts, with optional feature selections
 * stored under a new serial number. Line totals are summed into the header, a log entry is written
 * and the transaction commits; an exception rolls back and returns BadRequest, and success returns
 * the quote id.
 */
using ErpEntityLibrary;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp;
using RenraLix.Helpers;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class TeklifController : ApiController
    {
        /// <summary>
        /// Returns BadRequest with a Turkish message on any validation or processing failure. On
        /// success it returns Ok with the TeklifId of the saved quote, for both new and updated
        /// quotes.
        /// </summary>
        [HttpPost]
        public IHttpActionResult CreateOrUpdateTeklif([FromBody] TeklifSiparisModel request)
        {
            // Assigned to the header at the start of processing, then replaced by
            // request.DovizKuru further down.
            const decimal dovizKuru = 1;
            // Percentage divisor: each discount and the VAT are computed as amount / 100 * rate.
            const decimal brutDivider = 100;
            // Used only as the withholding denominator (TevfikatPayda) on every detail line.
            const decimal iskDivider = 10;

            // Authentication also supplies the two contexts, the company, the user and the user's
            // department codes that the rest of the method reads. On failure nothing is opened or
            // written.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
            {
                return BadRequest(authResult.ErrorMessage);
            }

            // A blank document number is rejected before any database work starts.
            if (string.IsNullOrWhiteSpace(request.No))
            {
                return BadRequest("Lütfen geçerli bir belge numarası giriniz.");
            }

            var belgeId = 0;

            // The contexts and the transaction are disposed when the block exits. Each early
            // BadRequest return inside it leaves without Commit, so the uncommitted transaction is
            // rolled back on dispose, together with any SaveChanges already made (for example a
            // newly created customer).
            using (var erpSistem = authResult.ErpSistem)
            using (var erp = authResult.Erp)
            using (var transaction = erp.Database.BeginTransaction())
            {
                try
                {
                    // Null when OdemeTipId matches no row. In that case the due date stays the one
                    // parsed from request.Vade further down.
                    var odemeTipi = authResult.Erp.OdemeTipleri
                        .Where(a => a.ID == request.OdemeTipId)
                        .FirstOrDefault();

                    // Checks for duplicates by number, type and company, excluding the quote being
                    // edited (TeklifId != request.Id). With Id 0, every existing quote with the
                    // same number and type counts as a conflict.
                    var findBelge = authResult.Erp.Teklifler
                        .Where(x =>
                            x.No == request.No &&
                            x.Turu == (int?)request.Turu &&
                            x.SirketKodu == authResult.Company.SirketKodu &&
                            x.TeklifId != request.Id
                        ).Any();
                    if (findBelge)
                    {
                        return BadRequest("Bu teklif numarası zaten kullanılıyor. Lütfen farklı bir numara giriniz.");
                    }

                    Teklifler belge;

                    // A non-zero Id means edit. The quote must belong to the caller's company, and
                    // a quote already turned into a contract cannot be changed.
                    if (request.Id != 0)
                    {
                        belge = authResult.Erp.Teklifler
                            .Where(x => x.TeklifId == request.Id && x.SirketKodu == authResult.Company.SirketKodu)
                            .FirstOrDefault();

                        if (belge == null)
                        {
                            return BadRequest("Seçilen teklif bulunamadı. Lütfen geçerli bir teklif seçin.");
                        }

                        if (belge.SozlesmeOlustu == true)
                        {
                            return BadRequest("Seçilen teklif üzerinden daha önce sözleşme oluşturulmuştur. Tekrar işlem yapılamaz.");
                        }

                        // The lines are rebuilt from the request, so the option rows and serial
                        // numbers attached to the old lines are queued for removal first. These
                        // removals are only written by the SaveChanges after the header is saved.
                        var eskiDetaylar = authResult.Erp.TeklifDetaylari.Where(x => x.TeklifId == request.Id).ToList();

                        eskiDetaylar.ForEach(detay =>
                        {
                            if ((detay.MalzemeSeriNoId ?? 0) > 0)
                            {
                                var relatedOpsiyonlar = authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon
                                    .Where(x => x.MalzemeSeriNoId == detay.MalzemeSeriNoId.Value)
                                    .ToList();
                                authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.RemoveRange(relatedOpsiyonlar);

                                var serino = authResult.Erp.MalzemeSeriNumaralari.FirstOrDefault(x => x.Id == detay.MalzemeSeriNoId.Value);
                                if (serino != null) authResult.Erp.MalzemeSeriNumaralari.Remove(serino);
                            }
                        });

                        // Only the change audit fields are touched on edit, so the original
                        // creator and creation time stay as stored.
                        belge.DuzeltmeZamani = DateTime.Now;
                        belge.DuzeltenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        belge.DuzeltenKullaniciId = authResult.User.ID;
                    }
                    else
                    {
                        // A new entity has TeklifId 0. The Add-or-Modify branch below relies on
                        // this.
                        belge = new Teklifler()
                        {
                            EklemeZamani = DateTime.Now,
                            EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi,
                            EkleyenKullaniciId = authResult.User.ID
                        };
                    }

                    // These header fields are overwritten on both create and edit, so values
                    // stored earlier are not kept.
                    belge.BelgeNo = "MobilApp";
                    belge.No = request.No;
                    belge.Maliyet = (decimal)0.00;
                    belge.Turu = request.Turu;

                    var cariId = request.CariId;
                    var adayCariId = request.AdayCariId;

                    // At least one of CariId or AdayCariId must be positive. When both are
                    // positive, the candidate path wins, and the customer it resolves or creates
                    // replaces CariId.
                    if (cariId <= 0 && adayCariId <= 0)
                    {
                        return BadRequest("Cari veya aday cari bulunamadı.");
                    }

                    Cari cari = null;

                    // The candidate (CrmMusteriGorusme) row is looked up by Id only. If it already
                    // points to a customer, that customer must exist in this company.
                    if (adayCariId > 0)
                    {
                        var adayCari = authResult.Erp.CrmMusteriGorusme
                            .Where(c => c.Id == adayCariId)
                            .FirstOrDefault();
                        if (adayCari == null)
                        {
                            return BadRequest("Cari veya aday cari bulunamadı.");
                        }
                        if (adayCari.CariId != null && adayCari.CariId.Value > 0)
                        {
                            cari = authResult.Erp.Cariler
                                .Where(c => c.CariId == adayCari.CariId.Value && c.SirketKodu == authResult.Company.SirketKodu)
                                .FirstOrDefault();

                            if (cari == null)
                            {
                                return BadRequest("Cari veya aday cari bulunamadı.");
                            }
                            cariId = cari.CariId;
                        }
                        else
                        {
                            var plasiyerid = adayCari.PlasiyerId != null ? adayCari.PlasiyerId : null;
                            // Builds a new customer from the candidate's contact fields, with
                            // nulls turned into empty strings and fixed defaults for type,
                            // currency, e-invoice scenarios and the various day settings. The
                            // department is the lowest of the user's department codes.
                            var newCari = new Cari
                            {
                                Turu = 10,
                                PotansiyelMusteri = false,
                                Aktif = true,
                                Adi = adayCari.CariAdi ?? "",
                                Ilgili = adayCari.GorusulenKisi ?? "",
                                Tel1 = adayCari.Tel ?? "",
                                Email = adayCari.Email ?? "",
                                Adres = adayCari.Adres ?? "",
                                Il = adayCari.Il ?? "",
                                Ilce = adayCari.Ilce ?? "",
                                SirketKodu = authResult.Company.SirketKodu,
                                DovizTuru = 1,
                                SirketTuru = 1,
                                EfaturaSenaryo = 0,
                                EfaturaSenaryoText = "TEMELFATURA",
                                EIrsaliyeSenaryo = 0,
                                EIrsaliyeSenaryoText = "TEMELIRSALIYE",
                                RutGunu = 0,
                                SevkGunu = -1,
                                BildirimGunu = -1,
                                HesapKapatmaTipi = 0,
                                SahisCinsiyet = "Belirtilmemiş",
                                OdemeTipiYazi = "Açık Hesap",
                                MobildenKayitEdildi = true,

                                // Ensure PlasiyerId is set from adayCari
                                PlasiyerId = plasiyerid,

                                // User info
                                EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi,
                                EkleyenKullaniciId = authResult.User.ID,
                                EklemeZamani = DateTime.Now,

                                TckNo = "",
                                VergiNo = "",
                                BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault(),
                            };
                            if (adayCari.IletiOnayi != null)
                            {
                                newCari.IletisimOnayi = adayCari.IletiOnayi;
                            }

                            // The trimmed tax/ID value is sorted by length. 11 characters go to
                            // TckNo with SirketTuru 0, and 10 characters go to VergiNo with
                            // SirketTuru 1. Any other length leaves both empty and SirketTuru at
                            // the default 1.
                            if (!string.IsNullOrWhiteSpace(adayCari.VergiTcNo))
                            {
                                string vergiTc = adayCari.VergiTcNo.Trim();
                                if (vergiTc.Length == 11)
                                {
                                    newCari.TckNo = vergiTc;
                                    newCari.SirketTuru = 0;
                                }
                                else if (vergiTc.Length == 10)
                                {
                                    newCari.VergiNo = vergiTc;
                                    newCari.SirketTuru = 1;
                                }
                            }

                            // The customer code is fetched for module Cari with 210 before the
                            // insert. The counter is advanced only after SaveChanges succeeds, so
                            // a failed insert does not consume a number.
                            newCari.Kodu = Erp.YeniKayitNumarasiGetir(Erp.Modul.Cari, 210, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);

                            authResult.Erp.Cariler.Add(newCari);
                            authResult.Erp.SaveChanges();
                            Erp.YeniKayitNumaraArtir(Erp.Modul.Cari, 210, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);

                            // Links the candidate back to the new customer. A later quote for the
                            // same candidate then takes the existing-customer branch above instead
                            // of creating another one.
                            adayCari.CariId = newCari.CariId;

                            authResult.Erp.Entry(adayCari).State = EntityState.Modified;
                            authResult.Erp.SaveChanges();

                            cari = newCari;
                            cariId = newCari.CariId;
                        }
                    }
                    else
                    {

                        // With no candidate, the given CariId must belong to the caller's company.
                        cari = authResult.Erp.Cariler
                            .Where(c => c.CariId == cariId && c.SirketKodu == authResult.Company.SirketKodu)
                            .FirstOrDefault();

                        if (cari == null)
                        {
                            return BadRequest("Cari veya aday cari bulunamadı.");
                        }
                    }

                    // By this point cariId holds a customer that belongs to this company.
                    belge.CariId = cariId;

                    try
                    {
                        belge.DovizKuru = dovizKuru;
                    }
                    catch { }

                    belge.Durumu = 0;
                    belge.EkKdv = 0;
                    belge.Aciklama = request.Aciklama;
                    belge.GenelIskTutar1 = 0;
                    belge.GenelIsk1 = 0;
                    belge.TevfikatTutar = 0;
                    belge.Masraf = 0;
                    belge.Ozelkod = "Aktarım";
                    belge.SirketKodu = authResult.Company.SirketKodu;
                    // DateTime.Parse uses the server's current culture. An unparsable Tarih or
                    // Vade throws, and the outer catch turns that into a rollback and BadRequest.
                    belge.Tarih = DateTime.Parse(request.Tarih);
                    belge.MiktarBrutKg = 0;
                    belge.MiktarNetKg = 0;
                    belge.MiktarHacimDs = 0;
                    belge.CariSubeId = 0;
                    belge.DovizTuru = request.DovizTuru;
                    belge.DovizKuru = request.DovizKuru;
                    belge.Vade = DateTime.Parse(request.Vade);
                    // The lowest of the user's department codes. With no departments, this is the
                    // type's default value.
                    belge.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                    belge.PlasiyerId = request.PlasiyerId;
                    belge.AmbarId = request.AmbarId;

                    // When no salesperson is given, a non-admin user with the
                    // mobile-representative option on gets their own MobilTemsilciId.
                    if ((belge.PlasiyerId == null || belge.PlasiyerId == 0) && authResult.User.AdminYetki == false && authResult.User.MobilTemsilciId != 0 && authResult.User.MobilTemsilciKullanimi == true)
                    {
                        belge.PlasiyerId = authResult.User.MobilTemsilciId;
                    }

                    // A known payment type overrides the requested due date. For example, a Tarih
                    // of 1 March and Gun 30 give a Vade of 31 March. If Gun is null, .Value throws
                    // and the whole request fails.
                    if (odemeTipi != null)
                    {
                        belge.Vade = belge.Tarih.Value.AddDays(odemeTipi.Gun.Value);
                        belge.OdemeTipId = odemeTipi.ID;
                    }

                    // New headers are added. Edited headers are marked Modified, and their old
                    // detail rows are deleted here so that only the lines in this request remain.
                    if (belge.TeklifId == 0)
                    {
                        authResult.Erp.Teklifler.Add(belge);
                    }
                    else
                    {
                        authResult.Erp.Entry(belge).State = System.Data.Entity.EntityState.Modified;
                        var detaylar = authResult.Erp.TeklifDetaylari.Where(x => x.TeklifId == belge.TeklifId).ToList();

                        // Repeats the serial-number and option cleanup for the same detail rows;
                        // the rows themselves are then removed in one RemoveRange.
                        foreach (var item in detaylar)
                        {
                            if ((item.MalzemeSeriNoId ?? 0) > 0)
                            {
                                var relatedOpsiyonlar = authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon
                                    .Where(x => x.MalzemeSeriNoId == item.MalzemeSeriNoId.Value)
                                    .ToList();
                                authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.RemoveRange(relatedOpsiyonlar);

                                var serino = authResult.Erp.MalzemeSeriNumaralari.FirstOrDefault(x => x.Id == item.MalzemeSeriNoId.Value);
                                if (serino != null) authResult.Erp.MalzemeSeriNumaralari.Remove(serino);
                            }
                        }
                        authResult.Erp.TeklifDetaylari.RemoveRange(detaylar);
                    }

                    // This save assigns TeklifId to a new header, which the detail lines copy
                    // below. It also applies all queued deletions.
                    authResult.Erp.SaveChanges();

                    if (!string.IsNullOrWhiteSpace(request.No))
                    {
                        // Compares the number this helper returns for the quote module and type
                        // with the trimmed submitted number. Only on a match is
                        // YeniKayitNumaraArtir called, so a manually typed number leaves the
                        // counter alone.
                        var genelNo = Erp.YeniKayitNumarasiGetir(Erp.Modul.Teklifler, (int)request.Turu, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        if (genelNo == request.No.Trim())
                        {
                            Erp.YeniKayitNumaraArtir(Erp.Modul.Teklifler, (int)request.Turu, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        }
                    }

                    // Running header totals, summed from each saved line below.
                    decimal brut = 0;
                    decimal isk = 0;
                    decimal nett = 0;
                    decimal kdv = 0;
                    decimal tevfikatTutar = 0;

                    // Loaded once before the line loop. For every currency type, it holds the
                    // newest sale and purchase rate recorded for this company, ordered by Tarih
                    // descending, with 1 used when no rate exists. The local price converters
                    // below read only this list.
                    var dovizler = authResult.Erp.Dovizturleri
                        .Select(doviz => new
                        {
                            DovizTuru = doviz.DovizTuru,
                            SatisKuru = authResult.Erp.DovizKurlari
                                .Where(kur => (int?)kur.DovizTuru == (int?)doviz.DovizTuru && kur.SirketKodu == authResult.Company.SirketKodu)
                                .OrderByDescending(kur => kur.Tarih)
                                .Select(kur => kur.SatisKuru)
                                .FirstOrDefault() ?? 1,
                            AlisKuru = authResult.Erp.DovizKurlari
                                .Where(kur => (int?)kur.DovizTuru == (int?)doviz.DovizTuru && kur.SirketKodu == authResult.Company.SirketKodu)
                                .OrderByDescending(kur => kur.Tarih)
                                .Select(kur => kur.AlisKuru)
                                .FirstOrDefault() ?? 1
                        })
                        .ToList();

                    #region Kalemler
                    // Each request line becomes a new TeklifDetaylari row. A null Detaylar throws
                    // and fails the whole request.
                    foreach (var kalem in request.Detaylar)
                    {
                        var teklifDetay = new TeklifDetaylari()
                        {
                            TeknikServisMalzemeId = kalem.TeknikServisMalzemeId
                        };

                        var malzeme = authResult.Erp.Malzemeler
                            .Where(x => x.MalzemeId == kalem.MalzemeId)
                            .FirstOrDefault();

                        // Only the first three discount rates come from the request. isk4 and isk5
                        // stay 0, so their amounts come out as 0.
                        decimal isk1 = kalem.Isk1;
                        decimal isk2 = 0;
                        decimal isk3 = 0;
                        decimal isk4 = 0;
                        decimal isk5 = 0;

                        try
                        {
                            isk2 = kalem.Isk2;
                        }
                        catch { }

                        try
                        {
                            isk3 = kalem.Isk3;
                        }
                        catch { }

                        // The warehouse is matched by the line's AmbarKodu within the company,
                        // then by the header's requested AmbarId. If neither matches, code "0" and
                        // header AmbarId 1 are used. The header AmbarId is rewritten on every
                        // line, so the last line decides it.
                        MalzemeAmbarlari ambar = authResult.Erp.MalzemeAmbarlari
                            .Where(a => a.AmbarKodu == kalem.AmbarKodu && a.SirketKodu == authResult.Company.SirketKodu)
                            .FirstOrDefault();

                        if (ambar == null)
                        {
                            ambar = authResult.Erp.MalzemeAmbarlari
                                .Where(a => a.SirketKodu == authResult.Company.SirketKodu && a.ID == request.AmbarId)
                                .FirstOrDefault();
                        }


                        if (ambar != null)
                        {
                            teklifDetay.AmbarKodu = ambar.AmbarKodu;
                            belge.AmbarId = ambar.ID;
                        }
                        else
                        {
                            teklifDetay.AmbarKodu = "0";
                            belge.AmbarId = 1;
                        }

                        teklifDetay.MalzemeId = kalem.MalzemeId;
                        teklifDetay.Tarih = belge.Tarih;
                        teklifDetay.No = belge.No;
                        // Valid only because the header was saved above. For a new quote, TeklifId
                        // would otherwise still be 0.
                        teklifDetay.TeklifId = belge.TeklifId;
                        teklifDetay.BolumKodu = belge.BolumKodu;
                        teklifDetay.Miktar = kalem.Miktar;
                        teklifDetay.Brm = kalem.Brm;
                        teklifDetay.BrmCarpani = kalem.BrmCarpan;
                        teklifDetay.BrmFiyati = kalem.BrmFiyati;
                        // Quantity in the base unit. For example, 3 boxes with BrmCarpan 12 give
                        // an AnaMiktari of 36.
                        teklifDetay.AnaMiktari = teklifDetay.Miktar * kalem.BrmCarpan;
                        teklifDetay.KdvOran = kalem.KdvOran;
                        teklifDetay.BrmSira = kalem.BrmSira;
                        teklifDetay.Aciklama = kalem.Aciklama;

                        teklifDetay.Brut = teklifDetay.Miktar * teklifDetay.BrmFiyati;
                        teklifDetay.EkKdv = 0;
                        teklifDetay.PlasiyerId = belge.PlasiyerId;

                        // Durumu was just set to 0, so the sign depends on Turu: type 2 gives -1,
                        // and any other type or null gives 1.
                        if (belge.Durumu != 0)
                        {
                            teklifDetay.GirisCikisKodu = 0;
                        }
                        else
                        if (((belge.Turu ?? 0) == 2))
                        {
                            teklifDetay.GirisCikisKodu = -1;
                        }
                        else
                        {
                            teklifDetay.GirisCikisKodu = 1;
                        }

                        teklifDetay.Isk1 = isk1;

                        // Discounts cascade: each one is a percentage of what is left after the
                        // earlier ones, and it applies only while that remainder is positive. For
                        // example, Brut 100 with Isk1 10 gives 10, then Isk2 5 gives (100 - 10) /
                        // 100 * 5 = 4.5. Any exception sets the amount to 0.
                        try
                        {
                            teklifDetay.Isk1Tutar = teklifDetay.Brut / brutDivider * isk1;
                        }
                        catch
                        {
                            teklifDetay.Isk1Tutar = 0;
                        }

                        teklifDetay.Isk2 = isk2;

                        try
                        {
                            if ((teklifDetay.Brut - teklifDetay.Isk1Tutar) > 0)
                            {
                                teklifDetay.Isk2Tutar = (teklifDetay.Brut - teklifDetay.Isk1Tutar) / brutDivider * isk2;
                            }
                            else
                            {
                                teklifDetay.Isk2Tutar = 0;
                            }
                        }
                        catch
                        {
                            teklifDetay.Isk2Tutar = 0;
                        }

                        teklifDetay.Isk3 = isk3;

                        try
                        {
                            if ((teklifDetay.Brut - teklifDetay.Isk1Tutar - teklifDetay.Isk2Tutar) > 0)
                            {
                                teklifDetay.Isk3Tutar = (teklifDetay.Brut - teklifDetay.Isk1Tutar - teklifDetay.Isk2Tutar) / brutDivider * isk3;
                            }
                            else
                            {
                                teklifDetay.Isk3Tutar = 0;
                            }
                        }
                        catch
                        {
                            teklifDetay.Isk3Tutar = 0;
                        }


                        teklifDetay.Isk4 = isk4;

                        try
                        {
                            if ((teklifDetay.Brut - teklifDetay.Isk1Tutar - teklifDetay.Isk2Tutar - teklifDetay.Isk3Tutar) > 0)
                            {
                                teklifDetay.Isk4Tutar = (teklifDetay.Brut - teklifDetay.Isk1Tutar - teklifDetay.Isk2Tutar - teklifDetay.Isk3Tutar) / brutDivider * isk4;
                            }
                            else
                            {
                                teklifDetay.Isk4Tutar = 0;
                            }
                        }
                        catch
                        {
                            teklifDetay.Isk4Tutar = 0;
                        }

                        teklifDetay.Isk5 = isk5;

                        try
                        {
                            if ((teklifDetay.Brut - teklifDetay.Isk1Tutar - teklifDetay.Isk2Tutar - teklifDetay.Isk3Tutar - teklifDetay.Isk4Tutar) > 0)
                            {
                                teklifDetay.Isk5Tutar = (teklifDetay.Brut - teklifDetay.Isk1Tutar - teklifDetay.Isk2Tutar - teklifDetay.Isk3Tutar - teklifDetay.Isk4Tutar) / brutDivider * isk5;
                            }
                            else
                            {
                                teklifDetay.Isk5Tutar = 0;
                            }
                        }
                        catch
                        {
                            teklifDetay.Isk5Tutar = 0;
                        }

                        teklifDetay.Isk6 = 0;
                        teklifDetay.Isk6Tutar = 0;

                        // Continuing the example: IskTutari 14.5, Net 85.5, and with KdvOran 20
                        // the Kdv is 85.5 / 100 * 20 = 17.1 and GenelTutar is 102.6.
                        teklifDetay.IskTutari = teklifDetay.Isk1Tutar + teklifDetay.Isk2Tutar + teklifDetay.Isk3Tutar + teklifDetay.Isk4Tutar + teklifDetay.Isk5Tutar;
                        teklifDetay.Net = teklifDetay.Brut - teklifDetay.IskTutari;
                        teklifDetay.Masraf = 0;
                        teklifDetay.DetayAciklama = "";
                        teklifDetay.Kdv = (teklifDetay.Net / brutDivider) * teklifDetay.KdvOran;
                        teklifDetay.GenelIsk1 = 0;
                        teklifDetay.GenelIskTutar1 = 0;
                        teklifDetay.GenelTutar = teklifDetay.Kdv + teklifDetay.Net;
                        teklifDetay.IsTanimId = 0;
                        teklifDetay.SirketKodu = authResult.Company.SirketKodu;
                        teklifDetay.Turu = belge.Turu;
                        teklifDetay.TevfikatPay = 0;
                        teklifDetay.TevfikatPayda = iskDivider;
                        teklifDetay.TevfikatTutar = 0;

                        // A withholding code must exist in TevkifatKodlari, otherwise the request
                        // is rejected and rolled back. The request's numerator is used when either
                        // its Pay or Payda is non-zero; otherwise the code's own Pay is used. The
                        // denominator is always 10.
                        if (!string.IsNullOrWhiteSpace(kalem.TevkifatKodu))
                        {
                            var tevfikat = authResult.Erp.TevkifatKodlari
                                .Where(x => x.Kodu == kalem.TevkifatKodu)
                                .FirstOrDefault();

                            if (tevfikat == null)
                            {
                                return BadRequest("siparis Oluşturulamadı.Lütfen geçerli bir tevfikat numarası giriniz.");
                            }
                            else
                            {
                                teklifDetay.TevkifatKodu = kalem.TevkifatKodu;

                                if (kalem.TevfikatPay != 0 || kalem.TevfikatPayda != 0)
                                {
                                    teklifDetay.TevfikatPay = kalem.TevfikatPay;
                                }
                                else
                                {
                                    teklifDetay.TevfikatPay = tevfikat.Pay;
                                }
                            }
                        }

                        // Withholding is a fraction of the VAT. For example, Kdv 17.1 with Pay 5
                        // gives 17.1 * 5 / 10 = 8.55, leaving Kdv at 8.55. GenelTutar was set
                        // before this step, so it keeps the unreduced VAT.
                        teklifDetay.TevfikatTutar = (teklifDetay.Kdv * teklifDetay.TevfikatPay) / teklifDetay.TevfikatPayda;
                        teklifDetay.Kdv = teklifDetay.Kdv - teklifDetay.TevfikatTutar;

                        #region Döviz

                        // Foreign amounts divide by the header rate. For example, BrmFiyati 300 at
                        // rate 30 gives 10. A zero rate throws on the division; the exception is
                        // swallowed, leaving the rate and type set but the foreign amounts
                        // unassigned.
                        try
                        {
                            teklifDetay.DovizKuru = belge.DovizKuru;
                            teklifDetay.DovizTuru = belge.DovizTuru;
                            teklifDetay.DovizBirimFiyat = teklifDetay.BrmFiyati / teklifDetay.DovizKuru;
                            teklifDetay.DovizGenelTutar = teklifDetay.GenelTutar / teklifDetay.DovizKuru;
                        }
                        catch { }

                        try
                        {
                            teklifDetay.OdemeId = 0;
                        }
                        catch { }

                        #endregion

                        // Feature selections are optional. Only a non-empty list of option-detail
                        // ids leads to a serial number for this line.
                        var seciliOzellikDetayIdleri = new List<int>();
                        if (kalem.SecilenOzellikDetayIdler != null && kalem.SecilenOzellikDetayIdler.Any())
                        {
                            seciliOzellikDetayIdleri = kalem.SecilenOzellikDetayIdler;
                        }

                        if (seciliOzellikDetayIdleri.Any())
                        {
                            try
                            {
                                // One serial per line, named from the current time to the second
                                // plus MalzemeId. It is saved at once so its generated Id can be
                                // stored on the line and on each option row.
                                var serino = new MalzemeSeriNumaralari()
                                {
                                    SirketKodu = authResult.Company.SirketKodu,
                                    MalzemeId = kalem.MalzemeId,
                                    SeriNo = $"SER-{DateTime.Now:yyyyMMddHHmmss}-{kalem.MalzemeId}",
                                    Taslak = false
                                };
                                authResult.Erp.MalzemeSeriNumaralari.Add(serino);
                                authResult.Erp.SaveChanges();

                                teklifDetay.MalzemeSeriNoId = serino.Id;

                                foreach (var ozellikDetayId in seciliOzellikDetayIdleri)
                                {
                                    // Option-detail ids that match no row are skipped without
                                    // error.
                                    var secilenOzellik = authResult.Erp.MalzemeOzellikOpsiyonSetDetayi
                                        .FirstOrDefault(x => x.Id == ozellikDetayId);

                                    if (secilenOzellik != null)
                                    {
                                        var opsSet = authResult.Erp.MalzemeOzellikOpsiyonSetleri
                                            .FirstOrDefault(x => x.Id == secilenOzellik.OzellikSetId);

                                        // Option prices are stored in the quote's currency, with 1
                                        // used when the header has none.
                                        short hedefDoviz = (short?)belge.DovizTuru ?? 1;

                                        // Converts a sale price through currency 1. The source
                                        // amount is multiplied by the source's SatisKuru (1 when
                                        // the source is 1, or when no rate or a non-positive rate
                                        // is found), then divided by the target's SatisKuru unless
                                        // the target is 1. For example, 10 in a currency at 30,
                                        // targeting one at 35, gives 300 / 35, which is about
                                        // 8.571429 after rounding.
                                        decimal ConvertFiyat(decimal birimFiyat, int? kaynakDovizTuru)
                                        {
                                            decimal bfiyat = 0;

                                            var kur = kaynakDovizTuru == 1 ? 1 : dovizler.Where(z => (short?)z.DovizTuru == (short?)kaynakDovizTuru).Select(z => z.SatisKuru).FirstOrDefault();

                                            if (kur <= 0)
                                            {
                                                kur = 1;
                                            }

                                            bfiyat = birimFiyat * kur;

                                            decimal birimFiyatOut;

                                            if (hedefDoviz == 1)
                                            {
                                                birimFiyatOut = bfiyat;
                                            }
                                            else
                                            {
                                                var kur2 = dovizler.Where(z => (short?)z.DovizTuru == (short?)hedefDoviz).Select(z => z.SatisKuru).FirstOrDefault();

                                                if (kur2 <= 0)
                                                {
                                                    kur2 = 1;
                                                }

                                                birimFiyatOut = bfiyat / kur2;
                                            }

                                            return birimFiyatOut;
                                        }

                                        // Same conversion as ConvertFiyat but using purchase rates
                                        // (AlisKuru), with a null input price treated as 0.
                                        decimal ConvertAlisFiyat(decimal? birimFiyat, int? kaynakDovizTuru)
                                        {
                                            decimal bfiyat = 0;

                                            var kur = kaynakDovizTuru == 1 ? 1 : dovizler.Where(z => (short?)z.DovizTuru == (short?)kaynakDovizTuru).Select(z => z.AlisKuru).FirstOrDefault();

                                            if (kur <= 0)
                                            {
                                                kur = 1;
                                            }
                                            bfiyat = (birimFiyat ?? 0) * kur;

                                            decimal birimFiyatOut;

                                            if (hedefDoviz == 1)
                                            {
                                                birimFiyatOut = bfiyat;
                                            }
                                            else
                                            {
                                                var kur2 = dovizler.Where(z => (short?)z.DovizTuru == (short?)hedefDoviz).Select(z => z.AlisKuru).FirstOrDefault();

                                                if (kur2 <= 0)
                                                {
                                                    kur2 = 1;
                                                }
                                                birimFiyatOut = bfiyat / kur2;
                                            }

                                            return birimFiyatOut;
                                        }

                                        // Copies the selected option into the serial number's own
                                        // option set. Both prices are rounded to 6 decimals and
                                        // tagged with the target currency.
                                        var ozelOpsiyon = new MalzemeSeriNumaraOzellikOpsiyon
                                        {
                                            OzellikOpsiyonSetId = secilenOzellik?.Id ?? 0,
                                            MalzemeSeriNoId = serino.Id,
                                            OzellikSoru = opsSet?.OzellikBaslik ?? "",
                                            OzellikSecimi = secilenOzellik.Ozellik,
                                            ExtraFiyat = Math.Round(ConvertFiyat(secilenOzellik.ExtraFiyat ?? 0, secilenOzellik.ExtraFiyatDovizTuru), 6),
                                            ExtraFiyatDovizTuru = hedefDoviz,
                                            ExtraFiyatAlim = Math.Round(ConvertAlisFiyat(secilenOzellik.ExtraFiyatAlim ?? 0, secilenOzellik.ExtraFiyatAlimDovizTuru), 6),
                                            ExtraFiyatAlimDovizTuru = hedefDoviz
                                        };

                                        authResult.Erp.MalzemeSeriNumaraOzellikOpsiyon.Add(ozelOpsiyon);
                                    }
                                }

                                // Any exception in this block is swallowed, and the line is still
                                // added below.
                                authResult.Erp.SaveChanges();
                            }
                            catch { }
                        }
                        authResult.Erp.TeklifDetaylari.Add(teklifDetay);

                        // Each total is summed separately. A null line value makes .Value throw,
                        // which is caught, so that line adds nothing to that total.
                        try
                        {
                            brut += teklifDetay.Brut.Value;
                        }
                        catch { }

                        try
                        {
                            isk += teklifDetay.IskTutari.Value;
                        }
                        catch { }

                        try
                        {
                            nett += teklifDetay.Net.Value;
                        }
                        catch { }

                        try
                        {
                            kdv += teklifDetay.Kdv.Value;
                        }
                        catch { }

                        try
                        {
                            tevfikatTutar += teklifDetay.TevfikatTutar.Value;
                        }
                        catch { }
                    }
                    #endregion

                    // The header totals are built only from the lines in this request. GenelToplam
                    // uses the VAT after withholding has been subtracted.
                    belge.Brut = brut;
                    belge.Isk = isk;
                    belge.Net = nett;
                    belge.Kdv = kdv;
                    belge.GenelToplam = kdv + nett;
                    belge.TevfikatTutar = tevfikatTutar;

                    // For example, GenelToplam 3000 at rate 30 gives a DovizGenelToplam of 100. A
                    // zero or negative rate stores the local amount instead.
                    if (belge.DovizKuru > 0)
                    {
                        belge.DovizGenelToplam = belge.GenelToplam / belge.DovizKuru;
                    }
                    else
                    {
                        belge.DovizGenelToplam = belge.GenelToplam;
                    }

                    // Writes the new lines, the option rows and the header totals. belgeId is read
                    // only after this succeeds.
                    authResult.Erp.SaveChanges();
                    belgeId = belge.TeklifId;

                    // The log call gets a different pair of flags for create and for edit, with
                    // the document's type text, number and dd.MM.yyyy date in its strings.
                    var teklifTuruSozel = Erp.TeklifFisi_Turu_SozelGetir(belge.Turu ?? request.Turu);

                    var date = belge.Tarih != null ? belge.Tarih.Value.ToString("dd.MM.yyyy") : "";

                    if (request.Id == 0)
                    {
                        string job = $"Teklif Ekledi.{teklifTuruSozel} Teklif No : {belge.No}";
                        string desc = $"Teklif Ekledi.{teklifTuruSozel} Teklif No : {belge.No} Tarihi: {date}";

                        Erp.LogEkle(job, desc, 14, 1, belge.TeklifId, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }
                    else
                    {
                        string job = $"Teklif Değiştirdi.{teklifTuruSozel} Teklif No : {belge.No}";
                        string desc = $"Teklif Değiştirdi.{teklifTuruSozel} Teklif No : {belge.No} Tarihi: {date}";

                        Erp.LogEkle(job, desc, 14, 1, belge.TeklifId, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }

                    // Commit happens only after every save and the log call. The exception message
                    // is sent back to the caller, and a failing Rollback is ignored so the
                    // BadRequest is still returned.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    try { transaction.Rollback(); } catch { }
                    return BadRequest("İşlem sırasında hata oluştu: " + ex.Message);
                }
            }

            // Reached only after a successful commit, because every failure path returns inside
            // the block.
            return Ok(belgeId);
        }

    }
}
