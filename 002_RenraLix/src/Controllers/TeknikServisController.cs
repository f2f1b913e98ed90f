/*
 * Web API actions that list, read, save and delete technical service forms (TeknikServisFisi) for
 * the caller's company. Each action first calls AuthenticationHelper.AuthenticateAndSetupDatabase,
 * returns its error response when that fails, and otherwise works inside using blocks that dispose
 * the ErpSistem and Erp contexts it hands back. The read actions left-join each form to its
 * optional TeknikServisMalzemeler record and look up customer and product names, and the
 * single-form read also loads detail lines, images and documents as base64. The save action runs
 * in one database transaction: it resolves or creates the Cari, optionally creates a serial-number
 * record, creates or loads the form, replaces its child rows, writes a log entry and commits.
 * Delete marks the form and its children deleted and saves them together.
 */
using RenraLix.Helpers;
using RenraLix.Models.TeknikServis;
using Serilog;
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public class TeknikServisController : ApiController
    {
        #region Servis Formu Listeleme


        /// <summary>
        /// Returns every form of the company as a flat list; the child collections are left null
        /// here and are filled only by GetTeknikServisFisiById.
        /// </summary>
        public IHttpActionResult GetAllTeknikServisFisi()
        {
            // Authentication must come first because it also supplies the Erp and ErpSistem
            // contexts, the company and the user that every query below depends on.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts come from authResult and are disposed when the action leaves this
            // block, so no query may be enumerated after it.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // SelectMany over DefaultIfEmpty works as a left outer join, so a form with no
                // matching TeknikServisMalzemeler row still appears with bak null; a null
                // BakimTsMalzemeId is compared as 0. CariAdi falls back to an empty string when no
                // Cari matches, and MalzemeId, MalzemeAdi and SeriNo become 0 or "" when bak is
                // null.
                var queryTeknikServis = authResult.Erp.TeknikServisFisi.Where(tek => tek.SirketKodu == authResult.Company.SirketKodu)
                    .SelectMany(tek => authResult.Erp.TeknikServisMalzemeler.Where(x => x.Id == (tek.BakimTsMalzemeId ?? 0)).DefaultIfEmpty(),
                (tek, bak) => new
                {
                    tek.Id,
                    tek.FisNo,
                    tek.ServiseAlan,
                    tek.Teknisyen,
                    TeknisyenId = tek.TeknisyenId ?? 0,
                    ServiseAlanId = tek.ServiseAlanId ?? 0,
                    CariAdi = authResult.Erp.Cariler.Where(x => x.CariId == tek.CariId).Select(x => x.Adi).FirstOrDefault() ?? "",
                    CariId = tek.CariId ?? 0,
                    tek.Tarih,
                    tek.TeslimTarihi,
                    tek.DurumKodu,
                    tek.Durumu,
                    tek.ServisKonusu,
                    tek.ServisTipi,
                    tek.Aciklama,
                    ArizaSebebi = tek.TeknisyenNot1,
                    ArizaOnarimYapilanIsNotu = tek.TeknisyenNot2,
                    KullanimUyarilari = tek.TeknisyenNot3,
                    BakimTsMalzemeId = tek.BakimTsMalzemeId ?? 0,
                    MalzemeId = bak == null ? 0 : authResult.Erp.Malzemeler.Where(x => x.MalzemeId == (bak.MalzemeId ?? 0)).FirstOrDefault().MalzemeId,
                    MalzemeAdi = bak == null ? "" : authResult.Erp.Malzemeler.Where(x => x.MalzemeId == (bak.MalzemeId ?? 0)).FirstOrDefault().Adi,
                    SeriNo = (bak == null ? "" : bak.SeriNo)
                });

                // The query is deferred until this ToList, which runs it against the database
                // while the context is still open.
                var r = queryTeknikServis.ToList();

                // The in-memory step copies the materialized rows into TeknikServisFisiViewModel
                // and sets HarcananMalzemeler, Resimler and Dokumanlar to null, so list clients
                // get headers only.
                var resultList = r.Select(x => new TeknikServisFisiViewModel
                {
                    Id = x.Id,
                    FisNo = x.FisNo,
                    ServiseAlan = x.ServiseAlan,
                    Teknisyen = x.Teknisyen,
                    TeknisyenId = x.TeknisyenId,
                    ServiseAlanId = x.ServiseAlanId,
                    CariAdi = x.CariAdi,
                    CariId = x.CariId,
                    Tarih = x.Tarih,
                    TeslimTarihi = x.TeslimTarihi,
                    Durumu = x.Durumu,
                    DurumKodu = x.DurumKodu,
                    ServisKonusu = x.ServisKonusu,
                    ServisTipi = x.ServisTipi,
                    MalzemeId = x.MalzemeId,
                    MalzemeAdi = x.MalzemeAdi,
                    SeriNo = x.SeriNo,
                    Aciklama = x.Aciklama,
                    ArizaSebebi = x.ArizaSebebi,
                    ArizaOnarimYapilanIsNotu = x.ArizaOnarimYapilanIsNotu,
                    KullanimUyarilari = x.KullanimUyarilari,
                    HarcananMalzemeler = null,
                    BakimTsMalzemeId = x.BakimTsMalzemeId,
                    Resimler = null,
                    Dokumanlar = null
                }).ToList();

                return Ok(resultList);
            }
        }

        /// <summary>
        /// Returns one form of the company with its detail lines, images and documents, or
        /// BadRequest when the id is not found for that company.
        /// </summary>
        public IHttpActionResult GetTeknikServisFisiById(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Same left join as the list query, filtered by company and id, and adding
                // MobilKullaniciId, CariKodu, Tur, ServisTipiKodu and three nested lists selected
                // by FisId equal to the form's Id. Each detail line's MalzemeAdi is the Adi of the
                // first TeknikServisMalzemeler row with the same MalzemeId, or "" when none
                // matches.
                var mainQuery = authResult.Erp.TeknikServisFisi
                    .Where(x => x.SirketKodu == authResult.Company.SirketKodu && x.Id == id)
                    .SelectMany(tek => authResult.Erp.TeknikServisMalzemeler.Where(x => x.Id == (tek.BakimTsMalzemeId ?? 0)).DefaultIfEmpty(),
                    (tek, bak) => new
                    {
                        tek.Id,
                        tek.FisNo,
                        tek.ServiseAlan,
                        tek.Teknisyen,
                        TeknisyenId = tek.TeknisyenId ?? 0,
                        tek.MobilKullaniciId,
                        ServiseAlanId = tek.ServiseAlanId ?? 0,
                        CariAdi = authResult.Erp.Cariler.FirstOrDefault(x => x.CariId == tek.CariId).Adi ?? "",
                        CariId = tek.CariId ?? 0,
                        CariKodu = authResult.Erp.Cariler.Where(x => x.CariId == tek.CariId).Select(x => x.Kodu).FirstOrDefault() ?? "",
                        tek.Tarih,
                        tek.TeslimTarihi,
                        tek.Durumu,
                        tek.DurumKodu,
                        tek.Tur,
                        tek.ServisKonusu,
                        tek.ServisTipi,
                        tek.ServisTipiKodu,
                        tek.Aciklama,
                        ArizaSebebi = tek.TeknisyenNot1,        //TeknisyenNot1
                        ArizaOnarimYapilanIsNotu = tek.TeknisyenNot2,   //TeknisyenNot2
                        KullanimUyarilari = tek.TeknisyenNot3,      //TeknisyenNot3
                        BakimTsMalzemeId = tek.BakimTsMalzemeId ?? 0,
                        MalzemeId = bak == null ? 0 : authResult.Erp.Malzemeler.Where(x => x.MalzemeId == (bak.MalzemeId ?? 0)).FirstOrDefault().MalzemeId,
                        MalzemeAdi = bak == null ? "" : authResult.Erp.Malzemeler.Where(x => x.MalzemeId == (bak.MalzemeId ?? 0)).FirstOrDefault().Adi,
                        SeriNo = (bak == null ? "" : bak.SeriNo),
                        HarcananMalzemeler = authResult.Erp.TeknikServisFisDetaylari
                                .Where(det => det.FisId == tek.Id)
                                .Select(det => new
                                {
                                    det.Id,
                                    det.MalzemeId,
                                    MalzemeAdi = authResult.Erp.TeknikServisMalzemeler.FirstOrDefault(x => x.MalzemeId == det.MalzemeId).Adi ?? "",
                                    det.Miktar,
                                    det.BirimFiyat,
                                    det.Aciklama,
                                    det.Tur
                                }).ToList(),
                        Resimler = authResult.Erp.TeknikServisFisGaleriResimleri
                                .Where(res => res.FisId == tek.Id)
                                .Select(res => new
                                {
                                    res.ID,
                                    res.FisId,
                                    res.SirketKodu,
                                    res.img1
                                }).ToList(),
                        Dokumanlar = authResult.Erp.TeknikServisFisiDokumanBelge
                                .Where(dok => dok.FisId == tek.Id)
                                .Select(dok => new
                                {
                                    dok.Id,
                                    dok.DosyaAdi,
                                    dok.Aciklama,
                                    dok.DosyaTuru,
                                    dok.Uzanti,
                                    dok.BelgeTuru,
                                    dok.Belge
                                }).ToList()
                    });
                // FirstOrDefault executes the query and takes the first row, giving null when no
                // form of this company has that id.
                var tek_1 = mainQuery.FirstOrDefault();
                if (tek_1 == null)
                    return BadRequest("İlgili Teknik Servis Fişi Bulunamadı.");

                // Nullable MalzemeId, Miktar and BirimFiyat of the detail lines become 0. The img1
                // and Belge byte arrays are sent as base64 strings, and a null array stays null.
                // Documents carry only Id, DosyaAdi, Aciklama, Uzanti and the base64 content.
                var data = new TeknikServisFisiViewModel
                {
                    Id = tek_1.Id,
                    FisNo = tek_1.FisNo,
                    ServiseAlan = tek_1.ServiseAlan,
                    Teknisyen = tek_1.Teknisyen,
                    TeknisyenId = tek_1.TeknisyenId,
                    MobilKullaniciId = tek_1.MobilKullaniciId,
                    ServiseAlanId = tek_1.ServiseAlanId,
                    CariAdi = tek_1.CariAdi,
                    CariId = tek_1.CariId,
                    CariKodu = tek_1.CariKodu,
                    Tarih = tek_1.Tarih,
                    Tur = tek_1.Tur,
                    TeslimTarihi = tek_1.TeslimTarihi,
                    Durumu = tek_1.Durumu,
                    DurumKodu = tek_1.DurumKodu,
                    ServisKonusu = tek_1.ServisKonusu,
                    ServisTipi = tek_1.ServisTipi,
                    ServisTipiKodu = tek_1.ServisTipiKodu,
                    Aciklama = tek_1.Aciklama,
                    ArizaSebebi = tek_1.ArizaSebebi,
                    ArizaOnarimYapilanIsNotu = tek_1.ArizaOnarimYapilanIsNotu,
                    KullanimUyarilari = tek_1.KullanimUyarilari,
                    BakimTsMalzemeId = tek_1.BakimTsMalzemeId,
                    SeriNo = tek_1.SeriNo,
                    MalzemeAdi = tek_1.MalzemeAdi,
                    MalzemeId = tek_1.MalzemeId,
                    HarcananMalzemeler = tek_1.HarcananMalzemeler
                                .Select(x => new TeknikServisFisiHarcananMalzemeViewModel
                                {
                                    Id = x.Id,
                                    MalzemeId = x.MalzemeId ?? 0,
                                    MalzemeAdi = x.MalzemeAdi,
                                    Miktar = x.Miktar ?? 0,
                                    BirimFiyat = x.BirimFiyat ?? 0,
                                    Aciklama = x.Aciklama,
                                    Tur = x.Tur
                                }).ToList(),
                    Resimler = tek_1.Resimler
                                .Select(r => new TeknikServisFisiResimViewModel
                                {
                                    ID = r.ID,
                                    FisId = r.FisId,
                                    ResimBase64 = r.img1 != null ? Convert.ToBase64String(r.img1) : null
                                }).ToList(),
                    Dokumanlar = tek_1.Dokumanlar
                                .Select(d => new TeknikServisFisiDokumanViewModel
                                {
                                    Id = d.Id,
                                    DosyaAdi = d.DosyaAdi,
                                    Aciklama = d.Aciklama,
                                    Uzanti = d.Uzanti,
                                    BelgeBase64 = d.Belge != null ? Convert.ToBase64String(d.Belge) : null
                                }).ToList()
                };

                return Ok(data);
            }
        }

        /// <summary>
        /// Lists the company's TeknikServisMalzemeler rows whose Aktif flag is true, as anonymous
        /// objects with Id, MalzemeId, Adi and SeriNo.
        /// </summary>
        public IHttpActionResult GetAllTeknikServisMalzemeler()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var teknikServisMalzemeler = authResult.Erp.TeknikServisMalzemeler.Where(tek => tek.SirketKodu == authResult.Company.SirketKodu && tek.Aktif == true).Select(x => new
                {
                    x.Id,
                    x.MalzemeId,
                    x.Adi,
                    x.SeriNo
                }).ToList();
                return Ok(teknikServisMalzemeler);
            }
        }
        #endregion

        #region Servis Formu Kaydetme

        /// <summary>
        /// Creates a form when request.Id is 0 and updates the company's form with that Id
        /// otherwise, returning the form's Id on success and BadRequest with a message for each
        /// rejected case.
        /// </summary>
        public IHttpActionResult PostCreateOrUpdateTeknikServisFis([FromBody] PostCreateOrUpdateTeknikServisFisRequest request)
        {
            // Fixed quantity given to every detail line whose Tip is 2; other lines keep the
            // quantity sent in the request.
            int malzemeMiktari = 1;

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Every SaveChanges below runs inside this transaction, so the new Cari, the serial
            // record, the form, its children and the log entry become permanent only when Commit
            // is reached at the end of the try block.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            using (var transaction = authResult.Erp.Database.BeginTransaction())
            {
                try
                {
                    int teknisyenId = request.TeknisyenId;
                    int servisiAlanPersonelId = request.ServisiAlanPersonelId;
                    string cariKodu = request.CariKodu;
                    string fisNo = request.No;
                    int requestId = request.Id;
                    int malzemeId = request.BakimTSMalzemeId;

                    // Both lookups are limited to the company and may return null; a missing
                    // person later gives an Id of 0 and an empty name on the form, with no error.
                    var Teknisyen = authResult.Erp.Personel.Where(x => x.PersonelId == teknisyenId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                    var ServiseAlan = authResult.Erp.Personel.Where(x => x.PersonelId == servisiAlanPersonelId && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();

                    // When a new serial number is requested, it is rejected if any
                    // TeknikServisMalzemeler row with the same SeriNo and company already exists.
                    if (request.YeniSeriNo == true)
                    {
                        if (authResult.Erp.TeknikServisMalzemeler.Where(x => x.SeriNo == request.SeriNo && x.SirketKodu == authResult.SirketKodu).Any())
                            return BadRequest("Lütfen mevcutta olmayan seri numarası kullanın.");
                    }

                    #region Cari Kaydı

                    // When CariKayitli is false, a new Cari is created from the request fields;
                    // for any other value the Cari must already exist under the given code.
                    ErpEntityLibrary.Cari cari = null;

                    //Eğer cari kayıtlı değilse yeni bir cari kaydı açarak onu eşleyeceğiz
                    if (request.CariKayitli == false)
                    {
                        //Cari kodu dolu ise eşleşen cariyi arayacağız
                        if (!string.IsNullOrWhiteSpace(cariKodu))
                        {
                            // The uniqueness check runs only for a non-blank code, so a blank code
                            // skips it and the new Cari is saved with that blank code.
                            if (authResult.Erp.Cariler.Any(x => x.Kodu == cariKodu && x.SirketKodu == authResult.Company.SirketKodu))
                                return BadRequest("Bu cari kodu mevcuttur, lütfen yeni bir cari kodu veriniz.");
                        }

                        cari = new ErpEntityLibrary.Cari();
                        cari.Kodu = request.CariKodu;
                        cari.Adi = request.CariAdi;
                        cari.Email = request.CariEmail;
                        cari.Tel1 = request.CariTel1;
                        cari.Tel2 = request.CariTel2;
                        cari.CepTel = request.CariCepTel;
                        cari.VergiDaire = request.CariVergiDaire;
                        cari.Il = request.CariIl;
                        cari.Ilce = request.CariIlce;
                        cari.Adres = request.CariAdres;
                        cari.EkleyenKullaniciAdiSoyadi = authResult.User.AdiSoyadi;
                        cari.EkleyenKullaniciId = authResult.User.ID;
                        cari.EklemeZamani = DateTime.Now;
                        // Picks the alphabetically first of the user's department codes, or null
                        // when authResult.Bolumler is empty.
                        cari.BolumKodu = authResult.Bolumler.OrderBy(x => x).FirstOrDefault();
                        cari.SirketKodu = authResult.Company.SirketKodu;
                        cari.Ozelkod1 = "MobilApp";

                        // Turu 0 is fixed for every Cari created here, whatever the request
                        // contains.
                        cari.Turu = 0;      //Müşteri olacağı için biz müşteri olarak kaydedeceğiz, daha sonra CariKart ekranından değiştirilebilir.

                        //11 haneli ise TC Kimlik No (şahıs), 10 haneli ise Vergi No olarak kaydedilir.
                        if (!string.IsNullOrEmpty(request.CariTcVkNo))
                        {
                            // The identity number is classified by length: "12345678901" (11
                            // characters) sets TckNo and SirketTuru 0, a 10-character value sets
                            // VergiNo and SirketTuru 1, and any other length, such as 9, sets
                            // neither field.
                            if (request.CariTcVkNo.Length == 11)
                            {
                                cari.SirketTuru = 0;
                                cari.TckNo = request.CariTcVkNo;
                            }
                            else if (request.CariTcVkNo.Length == 10)
                            {
                                cari.VergiNo = request.CariTcVkNo;
                                cari.SirketTuru = 1;
                            }
                        }

                        authResult.Erp.Cariler.Add(cari);
                        // Saved immediately so the new Cari's generated CariId is filled in before
                        // the serial record and the form copy it.
                        authResult.Erp.SaveChanges();
                    }
                    else
                    {
                        //Cari seçilmesi zorunlu ise
                        if (string.IsNullOrWhiteSpace(cariKodu))
                            return BadRequest("Cari Kodu boş olamaz.");

                        // Looks the existing Cari up by code within the company; the first match
                        // wins.
                        cari = authResult.Erp.Cariler.Where(c => c.Kodu == cariKodu && c.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();

                        if (cari == null)
                            return BadRequest("Cari Kodu ile Cari Bulunamadı!!");
                    }

                    #endregion

                    #region Malzeme Kayıt

                    // Runs only when a new serial is requested and SeriNo is not blank. The
                    // Malzemeler row chosen by request.MalzemeId supplies Adi and MalzemeId, and
                    // Kodu is "Seri" followed by the serial, so SeriNo "A123" gives Kodu
                    // "SeriA123".
                    if (request.YeniSeriNo == true && !string.IsNullOrWhiteSpace(request.SeriNo))
                    {
                        var malzeme = authResult.Erp.Malzemeler
                            .Where(x => x.MalzemeId == request.MalzemeId && x.SirketKodu == authResult.Company.SirketKodu)
                            .Select(x => new
                            {
                                x.Adi,
                                x.MalzemeId
                            })
                            .FirstOrDefault();

                        var aktifSeri = new ErpEntityLibrary.TeknikServisMalzemeler
                        {
                            SirketKodu = authResult.Company.SirketKodu,
                            Kodu = ("Seri" + request.SeriNo),
                            Adi = malzeme.Adi,
                            MalzemeId = malzeme.MalzemeId,
                            CariId = cari.CariId,
                            Aktif = true,
                            SeriNo = request.SeriNo,
                        };

                        // Saved here so the new record's Id is generated, then placed in
                        // malzemeId; the form's BakimTsMalzemeId therefore points to this new
                        // record, and otherwise keeps request.BakimTSMalzemeId.
                        authResult.Erp.TeknikServisMalzemeler.Add(aktifSeri);
                        authResult.Erp.SaveChanges();
                        malzemeId = aktifSeri.Id;
                    }

                    #endregion

                    ErpEntityLibrary.TeknikServisFisi fis = null;

                    // An Id of 0 creates a new form, which is added to the context before any
                    // field is set; any other Id must name an existing form of the same company.
                    if (requestId == 0)     //eklerken
                    {
                        fis = new ErpEntityLibrary.TeknikServisFisi();
                        authResult.Erp.TeknikServisFisi.Add(fis);

                        //Fiş Numarası verilmiş ise
                        if (!string.IsNullOrWhiteSpace(fisNo) && authResult.Erp.TeknikServisFisi.Any(x => x.SirketKodu == authResult.Company.SirketKodu && x.FisNo == fisNo))
                        {
                            // A supplied FisNo must not already be used by another form of the
                            // company.
                            return BadRequest("Lütfen mevcutta olmayan teknik servis fişi kullanın.");
                        }
                    }
                    else       //güncellerken
                    {
                        // The form is loaded only within the caller's company, so an Id that
                        // belongs to another company is treated as not found.
                        fis = authResult.Erp.TeknikServisFisi.Where(f => f.Id == requestId && f.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                        if (fis == null)
                        {
                            return BadRequest("Belirtilen teknik servis fişi bulunamadı.");
                        }

                        //Update olarak ayarlamak
                        authResult.Erp.Entry(fis).State = System.Data.Entity.EntityState.Modified;

                        //Siliyoruz yeniden ekleyeceğiz.
                        int fisIdForDelete = requestId;

                        // On update, every existing detail line, image and document of the form is
                        // marked deleted; the next SaveChanges removes them and the request's
                        // lists are inserted afresh, so the client must resend all children it
                        // wants to keep.
                        var fisDetaylari = authResult.Erp.TeknikServisFisDetaylari.Where(x => x.FisId == fisIdForDelete).ToList();
                        if (fisDetaylari != null && fisDetaylari.Count() > 0)
                        {
                            foreach (var x in fisDetaylari)
                                authResult.Erp.Entry(x).State = EntityState.Deleted;
                        }
                        var resimler = authResult.Erp.TeknikServisFisGaleriResimleri.Where(x => x.FisId == fisIdForDelete).ToList();
                        if (resimler != null && resimler.Count() > 0)
                        {
                            foreach (var x in resimler)
                                authResult.Erp.Entry(x).State = EntityState.Deleted;
                        }
                        var dokumanlar = authResult.Erp.TeknikServisFisiDokumanBelge.Where(x => x.FisId == fisIdForDelete).ToList();
                        if (dokumanlar != null && dokumanlar.Count() > 0)
                        {
                            foreach (var x in dokumanlar)
                                authResult.Erp.Entry(x).State = EntityState.Deleted;
                        }
                    }

                    // Invoiced forms (Faturalandi true) cannot be changed; on both paths this
                    // check comes before any form field is written.
                    if (fis.Faturalandi == true)
                    {
                        return BadRequest("Faturalanmış servis formunda işlem yapılamaz.");
                    }

                    // A blank No takes the next number for the TeknikServis module and
                    // request.Turu, then advances that counter; this also applies on update, so an
                    // update sent without No gets a fresh number.
                    if (string.IsNullOrWhiteSpace(request.No))
                    {
                        fis.FisNo = Utilities.Erp.YeniKayitNumarasiGetir(Utilities.Erp.Modul.TeknikServis, request.Turu, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                        Utilities.Erp.YeniKayitNumaraArtir(Utilities.Erp.Modul.TeknikServis, request.Turu, authResult.Company.SirketKodu, authResult.Erp, authResult.ErpSistem);
                    }
                    else
                    {
                        fis.FisNo = request.No;
                    }

                    // CariId comes from the Cari resolved or created above, and BakimTsMalzemeId
                    // from malzemeId, which is either the request value or the newly created
                    // serial record.
                    fis.ServisKonusu = request.Konu;
                    fis.SirketKodu = authResult.Company.SirketKodu;
                    fis.Aciklama = request.Aciklama;
                    fis.CariId = cari.CariId;
                    fis.TeslimTarihi = request.TeslimTarihi;
                    fis.BakimTsMalzemeId = malzemeId;

                    // The date is set only while empty: an existing form keeps its original Tarih,
                    // and a new form uses request.Tarih or the current time when that is null.
                    if (fis.Tarih == null)     //eğer fiş anlık oluşacağı için geliş tarihini şu anki tarih olarak belirleyebiliriz.
                    {
                        fis.Tarih = request.Tarih;

                        if (!fis.Tarih.HasValue)
                            fis.Tarih = DateTime.Now;
                    }

                    fis.MobilKullaniciId = request.MobilKullaniciId;
                    // When a person was not found, the Id becomes 0 and the name an empty string.
                    fis.TeknisyenId = Teknisyen?.PersonelId ?? 0;
                    fis.Teknisyen = Teknisyen?.Adi ?? "";
                    fis.ServiseAlanId = ServiseAlan?.PersonelId ?? 0;
                    fis.ServiseAlan = ServiseAlan?.Adi ?? "";
                    fis.Tur = request.Turu;
                    fis.TeknisyenNot1 = request.ArizaSebebi;
                    fis.TeknisyenNot2 = request.ArizaOnarimYapilanIsNotu;
                    fis.TeknisyenNot3 = request.KullanimUyarilari;
                    fis.DurumKodu = request.DurumKodu;

                    // Status text is derived from DurumKodu, so both are stored; for example, code
                    // 4 stores "Tamir Ediliyor", and any value outside 0 to 7 stores "Bilinmiyor".
                    switch (request.DurumKodu)
                    {
                        case 0: fis.Durumu = "Servise Alındı"; break;
                        case 1: fis.Durumu = "Fiyat Verildi - Onay Bekliyor"; break;
                        case 2: fis.Durumu = "Parça Bekleniyor"; break;
                        case 3: fis.Durumu = "Servis İsteniyor"; break;
                        case 4: fis.Durumu = "Tamir Ediliyor"; break;
                        case 5: fis.Durumu = "Tamir Edildi - Teslim Bekliyor"; break;
                        case 6: fis.Durumu = "Teslim Edildi - Kapandı"; break;
                        case 7: fis.Durumu = "Tamir Edilemedi - Kapatıldı"; break;
                        default: fis.Durumu = "Bilinmiyor"; break;
                    }

                    fis.ServisTipiKodu = request.ServisTipiKodu;

                    // Service type text is derived the same way from ServisTipiKodu: codes 0 to 3
                    // each have a text, and any other value gives "Bilinmiyor".
                    switch (request.ServisTipiKodu)
                    {
                        case 0: fis.ServisTipi = "Ücretli"; break;
                        case 1: fis.ServisTipi = "Garanti"; break;
                        case 2: fis.ServisTipi = "Ücretsiz"; break;
                        case 3: fis.ServisTipi = "Ücretsiz Servis Kapsamında"; break;
                        default: fis.ServisTipi = "Bilinmiyor"; break;
                    }

                    // This save writes the form and applies the deletions marked above; for a new
                    // form it also generates fis.Id, which the child rows below need.
                    authResult.Erp.SaveChanges();

                    int fisId = fis.Id;
                    string sirketKodu = authResult.Company.SirketKodu;

                    //Malzemeler
                    if (request.HarcananMalzeme != null && request.HarcananMalzeme.Count() > 0)
                    {
                        // Null entries in the list are skipped, and all new detail lines are
                        // written by a single SaveChanges after the loop.
                        foreach (var mal in request.HarcananMalzeme)
                        {
                            if (mal != null)
                            {
                                var u = new ErpEntityLibrary.TeknikServisFisDetaylari();

                                // A line with Tip 2 keeps its price but always has quantity 1,
                                // while every other line gets Tur 1, price 0 and the requested
                                // quantity. For example, Tip 2 with Fiyat 150 and Miktar 3 is
                                // stored as BirimFiyat 150, Miktar 1.
                                if (mal.Tip == 2) //Eğer Tip = Hizmet ise
                                {
                                    u.Tur = 2;
                                    u.BirimFiyat = mal.Fiyat;
                                    u.Miktar = malzemeMiktari;
                                }
                                else
                                {
                                    u.Tur = 1;
                                    u.BirimFiyat = 0;
                                    u.Miktar = mal.Miktar;
                                }

                                u.FisId = fisId;
                                u.MalzemeId = mal.MalzemeId;
                                u.Aciklama = mal.Aciklama;
                                u.SektorKodu = 0;
                                u.Faturalandi = false;

                                authResult.Erp.TeknikServisFisDetaylari.Add(u);
                            }
                        }

                        authResult.Erp.SaveChanges();
                    }

                    //Resimler
                    if (request.ResimlerBase64 != null && request.ResimlerBase64.Count() > 0)
                    {
                        // Blank strings are skipped, and a string that is not valid base64 throws
                        // FormatException, which is caught so that image is dropped while the rest
                        // are still saved.
                        foreach (var resimBase64 in request.ResimlerBase64)
                        {
                            if (!string.IsNullOrWhiteSpace(resimBase64))
                            {
                                try
                                {
                                    var resim = new ErpEntityLibrary.TeknikServisFisGaleriResimleri();
                                    resim.FisId = fisId;
                                    resim.SirketKodu = sirketKodu;
                                    byte[] resimBytes = Convert.FromBase64String(resimBase64);
                                    resim.img1 = resimBytes;
                                    authResult.Erp.TeknikServisFisGaleriResimleri.Add(resim);
                                }
                                catch (System.FormatException)
                                {
                                }
                            }
                        }
                        authResult.Erp.SaveChanges();
                    }

                    //Dokümanlar
                    if (request.Dokumanlar != null && request.Dokumanlar.Count() > 0)
                    {
                        foreach (var belge in request.Dokumanlar)
                        {
                            // Documents need a non-null entry with non-blank content. Any
                            // exception while decoding or adding one is caught and that document
                            // is dropped. DosyaTuru "0" and BelgeTuru 0 are fixed for every
                            // document saved here.
                            if (belge != null && !string.IsNullOrWhiteSpace(belge.BelgeBase64))
                            {
                                try
                                {
                                    byte[] belgeBytes = Convert.FromBase64String(belge.BelgeBase64);
                                    var doc = new ErpEntityLibrary.TeknikServisFisiDokumanBelge();
                                    doc.FisId = fisId;
                                    doc.DosyaAdi = belge.DosyaAdi;
                                    doc.DosyaTuru = "0";
                                    doc.BelgeTuru = 0;
                                    doc.Belge = belgeBytes;
                                    doc.Aciklama = belge.Aciklama;
                                    doc.Uzanti = belge.Uzanti;
                                    authResult.Erp.TeknikServisFisiDokumanBelge.Add(doc);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        authResult.Erp.SaveChanges();
                    }

                    //Log kaydı
                    if (request.Id == 0)
                    {
                        // Tarih always has a value by now because of the date step above, so
                        // .Value is reached with a date and is formatted as day.month.year.
                        string logTitle = "Teknik Servis Fişi Ekledi. Fiş No: " + fis.FisNo;
                        string logDesc = "Teknik Servis Fişi Ekledi. Fiş No: " + fis.FisNo + " Tarih: " + fis.Tarih.Value.ToString("dd.MM.yyyy") + " Konu: " + fis.ServisKonusu;
                        // The add and change entries differ only in their texts and in the three
                        // boolean arguments, false, false, true here and false, true, false for a
                        // change.
                        Utilities.Erp.LogEkle(logTitle, logDesc, 29, 1, fis.Id, false, false, true, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }
                    else //Log
                    {
                        string logTitle = "Teknik Servis Fişi Değiştirdi. Fiş No: " + fis.FisNo;
                        string logDesc = "Teknik Servis Fişi Değiştirdi. Fiş No: " + fis.FisNo + " Tarih: " + fis.Tarih.Value.ToString("dd.MM.yyyy") + " Konu: " + fis.ServisKonusu;
                        Utilities.Erp.LogEkle(logTitle, logDesc, 29, 1, fis.Id, false, true, false, authResult.User, authResult.Company.SirketKodu, authResult.Erp);
                    }

                    // Commit is reached only after every save above has succeeded; the response
                    // carries the form's Id, new or existing.
                    transaction.Commit();
                    return Ok(fis.Id);
                }
                catch (Exception ex)
                {
                    // Any exception inside the try block rolls back every change made in this
                    // request, including a newly created Cari and serial record.
                    transaction.Rollback();
                    // Logs the request Id, No and CariKodu together with the exception text, inner
                    // message and stack trace, while the client receives only a generic message.
                    Log.Error(ex, "PostCreateOrUpdateTeknikServisFis Error: {@Request}", new { request?.Id, request?.No, request?.CariKodu, Error = ex.ToString(), InnerError = ex.InnerException?.Message, StackTrace = ex.StackTrace });
                    return BadRequest("İşlem sırasında hata oluştu.");
                }
            }
        }
        #endregion

        #region Servis Formu Silme
        /// <summary>
        /// Deletes a form of the caller's company together with its detail lines, images and
        /// documents, refusing forms that are not found or are invoiced.
        /// </summary>
        public IHttpActionResult PostRemoveServisFisi(int id)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Limited to the caller's company, so an Id from another company returns the same
                // not-found response.
                ErpEntityLibrary.TeknikServisFisi silinecekFis = authResult.Erp.TeknikServisFisi.Where(x => x.Id == id && x.SirketKodu == authResult.Company.SirketKodu).FirstOrDefault();
                if (silinecekFis == null)
                {
                    return BadRequest("Teknik Servis Fişi bulunamadığı için silinemedi.");
                }

                if (silinecekFis.Faturalandi == true)
                {
                    return BadRequest("Faturalanmış servis formunda işlem yapılamaz.");
                }

                // The form and all of its children are only marked deleted here, and nothing is
                // removed until the single SaveChanges at the end writes all of these deletions in
                // one call.
                authResult.Erp.Entry(silinecekFis).State = System.Data.Entity.EntityState.Deleted;

                var fisDetaylari = authResult.Erp.TeknikServisFisDetaylari.Where(x => x.FisId == id).ToList();
                if (fisDetaylari != null && fisDetaylari.Count() > 0)
                {
                    foreach (var x in fisDetaylari)
                        authResult.Erp.Entry(x).State = EntityState.Deleted;
                }

                var resimler = authResult.Erp.TeknikServisFisGaleriResimleri.Where(x => x.FisId == id).ToList();
                if (resimler != null && resimler.Count() > 0)
                {
                    foreach (var x in resimler)
                        authResult.Erp.Entry(x).State = EntityState.Deleted;
                }

                var dokumanlar = authResult.Erp.TeknikServisFisiDokumanBelge.Where(x => x.FisId == id).ToList();
                if (dokumanlar != null && dokumanlar.Count() > 0)
                {
                    foreach (var x in dokumanlar)
                        authResult.Erp.Entry(x).State = EntityState.Deleted;
                }

                // When this call succeeds the response is an empty Ok with no body.
                authResult.Erp.SaveChanges();
                return Ok();
            }
        }
        #endregion
    }
}
