/*
 * HTTP POST endpoints that release the mobile lock on open restaurant bills by calling
 * RestaurantMobilOrderHelper.ClearMobilKilit on each matched RestaurantAdisyonlar row.
 * PostUnlockMobile works on one table: it first moves any draft rows from RestaurantAdisyonTemp
 * into an open bill, creating the bill if needed, and may queue a print request before unlocking
 * that table's open bills and optionally setting their guest count. PostUnlockAllMobile and
 * PostUnlockStaleMobile only clear locks, on all open bills flagged MasaAdisyonPcdeAcik or on just
 * those whose AdisyonYazmaZamani is missing or older than a TTL. Each endpoint authenticates
 * first, works through the contexts on the auth result, saves only when something matched, logs,
 * and answers Ok or BadRequest with the exception message.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class RestTablesV1Controller : ApiController
    {
        /// <summary>
        /// Takes the table id plus two optional guest-count parameters and returns a plain text Ok
        /// message once the table's open bills are unlocked.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostUnlockMobile(int masaId, int kisiSayisi = 0, int kisi = 0)
        {
            // Authentication runs outside the try block, so an auth failure returns its own error
            // response rather than the BadRequest below, and no database work is done.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                string rawJson = "";
                // The body is read only for the final log line; any read failure is swallowed and
                // leaves the empty string.
                try { rawJson = Request.Content.ReadAsStringAsync().Result; } catch { }

                using (var Servistakiler = authResult.ErpSistem)
                {
                    using (var erp = authResult.Erp)
                    {
                        var masaId_ = masaId;

                        // Gelecek kisi sayisini birden fazla alan adindan toplayalim
                        int targetKisiSayisi = 0;
                        // kisiSayisi takes precedence over kisi: kisiSayisi=3, kisi=5 gives 3;
                        // kisiSayisi=0, kisi=5 gives 5; both 0 gives 0, which later means the
                        // stored guest count is left unchanged.
                        if (kisiSayisi > 0) targetKisiSayisi = kisiSayisi;
                        else if (kisi > 0) targetKisiSayisi = kisi;

                        // CANLI SIPARISTEKI URUNLERI ANINDA ADISYONA AKTARMA LOJİGI
                        var dokunmatikSepet = erp.RestaurantAdisyonTemp.Where(f => f.MasaId == masaId_).ToList();
                        // With no draft rows for the table, the transfer and print steps are
                        // skipped entirely and control goes straight to unlocking.
                        if (dokunmatikSepet.Count > 0)
                        {
                            try { Serilog.Log.Information("PostUnlockMobile - Masada {Count} adet taslak ürün bulundu. Çıkış yaparken otomatik kalıcı adisyona aktarılıyor...", dokunmatikSepet.Count); } catch { }

                            // The query has no ordering, so if a table has several open bills,
                            // which one receives the drafts is not fixed by this code.
                            var aktifAdisyon = erp.RestaurantAdisyonlar.Where(f => f.Kapatildi != true && f.MasaId == masaId_).FirstOrDefault();

                            if (aktifAdisyon == null)
                            {
                                // A new bill falls back to user name "Mobil" and user id 1 when no
                                // user is on the auth result, and to one guest when no positive
                                // count was supplied.
                                aktifAdisyon = new RestaurantAdisyonlar
                                {
                                    Kapatildi = false,
                                    MasaId = masaId_,
                                    AcilisZaman = DateTime.Now,
                                    AdisyonAcanKullaniciAdi = authResult.User?.AdiSoyadi ?? "Mobil",
                                    AdisyonAcanKullaniciId = authResult.User?.ID ?? 1,
                                    KisiSayisi = targetKisiSayisi > 0 ? targetKisiSayisi : 1
                                };
                                erp.RestaurantAdisyonlar.Add(aktifAdisyon);
                                // Saved immediately so that aktifAdisyon.Id holds the stored key
                                // before the detail rows below reference it.
                                erp.SaveChanges();
                            }

                            // Each draft row becomes a permanent detail row; Fiyat is taken from
                            // FiyatNet, OzellikAciklama4 is copied into both OzellikAciklama4 and
                            // Secenek, and MutfakYazildi starts false so the print check below
                            // counts the row.
                            foreach (var tempUrun in dokunmatikSepet)
                            {
                                var kalicUrun = new RestaurantAdisyonDetay
                                {
                                    AdisyonId = aktifAdisyon.Id,
                                    MalzemeId = tempUrun.MalzemeId,
                                    Miktar = tempUrun.Miktar,
                                    Fiyat = tempUrun.FiyatNet,
                                    Net = tempUrun.Net,
                                    Genel = tempUrun.Genel,
                                    KdvOran = tempUrun.KdvOran,
                                    KdvTutar = tempUrun.KdvTutar,
                                    IndirimOran = tempUrun.IndirimOran,
                                    IndirimTutar = tempUrun.IndirimTutar,
                                    IndirimAciklama = tempUrun.IndirimAciklama,
                                    OzellikAciklama = tempUrun.OzellikAciklama,
                                    OzellikAciklama2 = tempUrun.OzellikAciklama2,
                                    OzellikAciklama3 = tempUrun.OzellikAciklama3,
                                    OzellikAciklama4 = tempUrun.OzellikAciklama4,

                                    EklemeZamani = DateTime.Now,
                                    EkleyenKullanici = authResult.User?.ID ?? 1,
                                    EkleyenKullaniciAdi = authResult.User?.AdiSoyadi ?? "Mobil",

                                    MutfakYazildi = false,
                                    Secenek = tempUrun.OzellikAciklama4
                                };

                                erp.RestaurantAdisyonDetay.Add(kalicUrun);
                                // Adds and removes are only tracked here; the single SaveChanges
                                // after the loop commits every transferred row and every draft
                                // deletion together.
                                erp.RestaurantAdisyonTemp.Remove(tempUrun);
                            }
                            erp.SaveChanges();

                            // --- OTOMATİK YAZICI İŞLEMLERİ ---
                            var parm = erp.RestaurantParametreleri.Select(p => p).FirstOrDefault();
                            string Yaziciadi = "";
                            if (parm != null)
                            {
                                Yaziciadi = parm.AdisyonYazicisi;
                            }
                            DateTime tarihbaskont = DateTime.Now.AddSeconds(-20);

                            // Looks for an unsuccessful type-2 print record for this table and
                            // printer created in the last 20 seconds; if one exists no new request
                            // is queued. Example: a pending record at 12:00:00 blocks a call at
                            // 12:00:15, but not one at 12:00:25.
                            var yazdirmabasamadi = erp.RestaurantYazdirmalari.Where(f => f.YazdirilacakBelgeId == masaId_
                                                                                      && f.YazdirilacakBelgeTuru == 2 
                                                                                      && f.YaziciAdi == Yaziciadi
                                                                                      && f.Basarili != true
                                                                                      && f.YazdirmaZamani > tarihbaskont).FirstOrDefault();

                            if (yazdirmabasamadi == null)
                            {
                                // Joins the table's open bills to their detail rows not yet marked
                                // MutfakYazildi, keeping only rows whose MalzemeId exists in
                                // Malzemeler; Count() runs the query in the database.
                                var urunvarmi = erp.RestaurantAdisyonlar.Where(lot => lot.MasaId == masaId_ && lot.Kapatildi != true)
                                                    .SelectMany(adisyon => erp.RestaurantAdisyonDetay
                                                        .Where(det => det.AdisyonId == adisyon.Id && det.MutfakYazildi != true), (adisyon, adisyondetay) => new { adisyon, adisyondetay })
                                                    .SelectMany(t => erp.Malzemeler
                                                         .Where(malz => malz.MalzemeId == t.adisyondetay.MalzemeId), (temp, malzeme) => new { Id = temp.adisyondetay.Id });

                                if (urunvarmi.Count() > 0)
                                {
                                    // The queued request starts with Basarili false and stores the
                                    // table id, not the bill id, as YazdirilacakBelgeId.
                                    RestaurantYazdirmalari yaz = new RestaurantYazdirmalari();
                                    yaz.YaziciAdi = Yaziciadi;
                                    yaz.Yazdiran = authResult.User?.AdiSoyadi ?? "Mobil";
                                    yaz.YazdirmaZamani = DateTime.Now;
                                    yaz.Basarili = false;
                                    yaz.YazdirilacakBelgeId = masaId_;
                                    yaz.YazdirilacakBelgeTuru = 2;
                                    erp.RestaurantYazdirmalari.Add(yaz);
                                    erp.SaveChanges();
                                }
                            }
                            // --- OTOMATİK YAZICI İŞLEMLERİ BİTİŞ ---
                        }

                        // Masadaki tum acik adisyonlarin mobil kilidini kaldir
                        var adisyonlar = erp.RestaurantAdisyonlar.Where(a => a.MasaId == masaId_ && a.Kapatildi != true).ToList();

                        // This runs whether or not drafts existed, so a bill created above is
                        // unlocked too; the guest count is overwritten only when a positive value
                        // was supplied.
                        foreach (var adisyon in adisyonlar)
                        {
                            RestaurantMobilOrderHelper.ClearMobilKilit(adisyon);

                            // --- Mobil uygulamaden gelen kisi sayisini adisyona kaydet ---
                            if (targetKisiSayisi > 0)
                            {
                                adisyon.KisiSayisi = targetKisiSayisi;
                            }
                        }

                        // SaveChanges is skipped when the table has no open bills, and the Ok
                        // message is returned either way.
                        if (adisyonlar.Count > 0)
                        {
                            erp.SaveChanges();
                        }

                        // Logs both query values and the raw body; a logging failure is swallowed
                        // so it cannot change the response.
                        try { Serilog.Log.Information("Mobil masa kilidi açıldı. MasaId:{MasaId} kisiSayisi:{KisiSayisi} kisi:{Kisi} Uri:{Uri} Body:{Body} Kullanici:{User}", masaId, kisiSayisi, kisi, Request?.RequestUri?.ToString(), rawJson, authResult.User?.AdiSoyadi); } catch { }
                        return Ok("Kilit açıldı.");
                    }
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestTablesV1Controller PostUnlockMobile Hata"); } catch { }
                // Earlier SaveChanges calls are not rolled back: if printing fails after the
                // transfer, the moved rows stay committed while the caller still gets 400.
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Sistemdeki TÜM açık olan adisyonların mobil kilidini siler.
        /// Desktop'tan çağrılır - uygulama açılışında tüm eski kilitleri temizler.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostUnlockAllMobile()
        {
            // Unlike the single-table endpoint, this moves no draft rows and changes no guest
            // counts; the response carries how many bills were cleared.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                using (var Servistakiler = authResult.ErpSistem)
                {
                    using (var erp = authResult.Erp)
                    {
                        // Tüm açık adisyonlarda mobil kilidi olanları bul
                        var adisyonlar = erp.RestaurantAdisyonlar
                            .Where(a => a.Kapatildi != true && a.MasaAdisyonPcdeAcik == true)
                            .ToList();

                        foreach (var adisyon in adisyonlar)
                        {
                            RestaurantMobilOrderHelper.ClearMobilKilit(adisyon);
                        }

                        // One SaveChanges covers every cleared bill, and it is skipped when
                        // nothing matched.
                        if (adisyonlar.Count > 0)
                        {
                            erp.SaveChanges();
                        }

                        try { Serilog.Log.Information("Tüm mobil kilitler temizlendi. ToplamAdisyon:{Count} Kullanici:{User}", adisyonlar.Count, authResult.User?.AdiSoyadi); } catch { }
                        return Ok(new { Temizlenen = adisyonlar.Count, Mesaj = "Tüm mobil kilitler kaldırıldı." });
                    }
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestTablesV1Controller PostUnlockAllMobile Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Belirli bir sure (TTL) asilmis olan acik mobil adisyonlarin mobil kilidini otomatik temizler.
        /// Desktop arka plan zamanlayicisi tarafindan periyodik cagrilir (mobil kilit cokme/stale senaryolari icin).
        /// </summary>
        [Route("RestTablesV1/PostUnlockStaleMobile")]
        [HttpPost]
        public IHttpActionResult PostUnlockStaleMobile(int ttlDakika = 45)
        {
            // Same authentication pattern as above; a failure here never reaches the database.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                using (var Servistakiler = authResult.ErpSistem)
                {
                    using (var erp = authResult.Erp)
                    {
                        // The cutoff is now minus the TTL. Example: at 14:00 with the default 45
                        // the cutoff is 13:15, so a bill last written at 13:10 or never written is
                        // cleared, while one written at 13:20 keeps its lock.
                        DateTime sinir = DateTime.Now.AddMinutes(-ttlDakika);

                        // Only bills still flagged MasaAdisyonPcdeAcik are considered, so bills
                        // already unlocked are not counted again on later periodic calls.
                        var adisyonlar = erp.RestaurantAdisyonlar
                            .Where(a => a.Kapatildi != true && a.MasaAdisyonPcdeAcik == true
                                     && (a.AdisyonYazmaZamani == null || a.AdisyonYazmaZamani < sinir))
                            .ToList();

                        foreach (var adisyon in adisyonlar)
                        {
                            RestaurantMobilOrderHelper.ClearMobilKilit(adisyon);
                        }

                        if (adisyonlar.Count > 0)
                        {
                            erp.SaveChanges();
                        }

                        try { Serilog.Log.Information("Eski mobil kilitler (TTL={Ttl}dk) temizlendi. Temizlenen:{Count}", ttlDakika, adisyonlar.Count); } catch { }
                        // The response echoes the TTL used along with the count, so the caller can
                        // see which cutoff produced the result.
                        return Ok(new { Temizlenen = adisyonlar.Count, TtlDakika = ttlDakika });
                    }
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestTablesV1Controller PostUnlockStaleMobile Hata"); } catch { }
                // Any exception, including a failed save, is logged and returned as 400 with the
                // exception message.
                return BadRequest("Hata: " + ex.Message);
            }
        }
    }
}
