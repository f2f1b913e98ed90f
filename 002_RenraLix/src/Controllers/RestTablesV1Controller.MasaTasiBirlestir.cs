/*
 * Serves restaurant table endpoints: it exports end-of-day PDFs, moves or merges a table's open
 * checks onto another table, and locks a table's checks for a mobile user. Every action first
 * calls AuthenticationHelper.AuthenticateAndSetupDatabase, which supplies the two database
 * contexts (ErpSistem and Erp), the user and the company code, and it stops with the helper's
 * error response when authentication fails. Data work runs inside using blocks that dispose both
 * contexts. Each endpoint collects its entity changes and persists them with one SaveChanges call.
 * Exceptions are logged through Serilog and returned as BadRequest carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Web.Http;
using RenraLix.Helpers;
using ErpEntityLibrary;
using System.Data.SqlClient;
using System.Data.Entity;

namespace RenraLix.Controllers
{
    public partial class RestTablesV1Controller : ApiController
    {
        // /api/RestTablesV1/GetGunSonuDetayPdf?baslangic=2026-01-01 00:00:00&bitis=2026-01-02 23:59:59
        [System.Web.Http.HttpGet]
        public System.Web.Http.IHttpActionResult GetGunSonuDetayPdf(string baslangic, string bitis)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            DateTime bas;
            DateTime bit;
            string parseError;
            // The date range is validated before any export work, and the helper's parse message
            // is returned unchanged.
            if (!RestaurantOrderHelper.TryParseGunSonuTarihAraligi(baslangic, bitis, out bas, out bit, out parseError))
                return BadRequest(parseError);

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    byte[] pdfBytes;
                    string exportError;
                    // The two PDF endpoints differ only in this numeric argument: 45 here and 46
                    // in GetGunSonuOzetPdf.
                    if (RestaurantOrderHelper.TryExportGunSonuPdf(auth.Erp, auth.User, auth.SirketKodu, bas, bit, 45, out pdfBytes, out exportError))
                        return Ok(pdfBytes);

                    // The generic message is used only when the helper reports failure without
                    // giving a reason.
                    return BadRequest(string.IsNullOrEmpty(exportError) ? "PDF üretilemedi." : exportError);
                }
            }
            catch (Exception ex)
            {
                // The logging call is guarded so that a failure inside Serilog cannot replace the
                // BadRequest below with a different exception.
                try { Serilog.Log.Error(ex, "RestTablesV1Controller GetGunSonuDetayPdf"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        // /api/RestTablesV1/GetGunSonuOzetPdf?baslangic=2026-01-01 00:00:00&bitis=2026-01-02 23:59:59
        [System.Web.Http.HttpGet]
        public System.Web.Http.IHttpActionResult GetGunSonuOzetPdf(string baslangic, string bitis)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            DateTime bas;
            DateTime bit;
            string parseError;
            if (!RestaurantOrderHelper.TryParseGunSonuTarihAraligi(baslangic, bitis, out bas, out bit, out parseError))
                return BadRequest(parseError);

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    byte[] pdfBytes;
                    string exportError;
                    if (RestaurantOrderHelper.TryExportGunSonuPdf(auth.Erp, auth.User, auth.SirketKodu, bas, bit, 46, out pdfBytes, out exportError))
                        return Ok(pdfBytes);

                    return BadRequest(string.IsNullOrEmpty(exportError) ? "PDF üretilemedi." : exportError);
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestTablesV1Controller GetGunSonuOzetPdf"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        // /api/RestTablesV1/PostMasaTasi?kaynakMasaId=1&hedefMasaId=11
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("RestTablesV1/PostMasaTasi")]
        public System.Web.Http.IHttpActionResult PostMasaTasi(int kaynakMasaId, int hedefMasaId)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            // Identical ids are rejected before any database lookup, because moving a table onto
            // itself would only add a log entry.
            if (kaynakMasaId == hedefMasaId) return BadRequest("Kaynak ve hedef masa aynı olamaz.");

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var ent = auth.Erp;
                    var user = auth.User;

                    var kaynakMasa = ent.RestaurantMasalar.FirstOrDefault(m => m.Id == kaynakMasaId);
                    var hedefMasa = ent.RestaurantMasalar.FirstOrDefault(m => m.Id == hedefMasaId);
                    if (kaynakMasa == null || hedefMasa == null) return BadRequest("Masa bulunamadı.");

                    // A target counts as occupied when it has a check that is not closed (a null
                    // Kapatildi counts as open) and has no closing time. Unlike the source query
                    // below, cancelled checks are not excluded here, so a cancelled check that is
                    // still open also blocks the move.
                    bool hedefDoluMu = ent.RestaurantAdisyonlar.Any(a => a.MasaId == hedefMasaId && a.Kapatildi != true && !a.KapanisZaman.HasValue);
                    if (hedefDoluMu) return BadRequest("Hedef masa dolu. Birleştirme için PostMasaBirlestir kullanın.");

                    // A check is treated as open when Kapatildi and IptalEdildi are not true and
                    // KapanisZaman is null, and `!= true` lets null flags count as false.
                    var kaynakAcik = ent.RestaurantAdisyonlar
                        .Where(a => a.Kapatildi != true && a.IptalEdildi != true && !a.KapanisZaman.HasValue && a.MasaId == kaynakMasaId)
                        .ToList();

                    if (kaynakAcik.Count == 0) return BadRequest(kaynakMasa.Adi + " masasında açık adisyon yok.");

                    // The user's full name is used both in each check's table-change log and in
                    // the log message. It falls back to "Mobil" when there is no user.
                    string dt = user?.AdiSoyadi ?? "Mobil";
                    foreach (var ad in kaynakAcik)
                    {
                        try { ad.OncekiMasaId = kaynakMasaId; } catch { }
                        try
                        {
                            // When the existing log is null, the concatenation treats it as empty,
                            // so the first entry starts with " | ".
                            ad.MasaDegisimLogu = ad.MasaDegisimLogu + " | " + kaynakMasa.Adi + " -> " + hedefMasa.Adi + " (Taşıma) - " + dt;
                            // The log is capped at 499 characters by keeping only its tail, which
                            // drops the oldest entries. For example, a 520-character log becomes
                            // Substring(21).
                            if (ad.MasaDegisimLogu.Length > 499) ad.MasaDegisimLogu = ad.MasaDegisimLogu.Substring(ad.MasaDegisimLogu.Length - 499);
                        }
                        catch { }
                        // Changing MasaId is what moves the check. Nothing is written until the
                        // single SaveChanges below, so all checks move together or none do.
                        ad.MasaId = hedefMasaId;
                        try { ad.AdisyonYazmaZamani = DateTime.Now; } catch { }
                    }

                    ent.SaveChanges();

                    Serilog.Log.Information("Masa taşındı. Kaynak:{K} Hedef:{H} Kullanici:{U}", kaynakMasa.Adi, hedefMasa.Adi, dt);
                    // Adet is the number of checks that were moved.
                    return Ok(new { Mesaj = kaynakMasa.Adi + " → " + hedefMasa.Adi + " taşındı.", Adet = kaynakAcik.Count });
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "PostMasaTasi Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        // /api/RestTablesV1/PostMasaBirlestir?kaynakMasaId=1&hedefMasaId=11
        [System.Web.Http.HttpPost]
        [System.Web.Http.Route("RestTablesV1/PostMasaBirlestir")]
        public System.Web.Http.IHttpActionResult PostMasaBirlestir(int kaynakMasaId, int hedefMasaId)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            if (kaynakMasaId == hedefMasaId) return BadRequest("Kaynak ve hedef masa aynı olamaz.");

            try
            {
                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var ent = auth.Erp;
                    var user = auth.User;

                    var kaynakMasa = ent.RestaurantMasalar.FirstOrDefault(m => m.Id == kaynakMasaId);
                    var hedefMasa = ent.RestaurantMasalar.FirstOrDefault(m => m.Id == hedefMasaId);
                    if (kaynakMasa == null || hedefMasa == null) return BadRequest("Masa bulunamadı.");

                    var kaynakAcik = ent.RestaurantAdisyonlar
                        .Where(a => a.Kapatildi != true && a.IptalEdildi != true && !a.KapanisZaman.HasValue && a.MasaId == kaynakMasaId)
                        .ToList();

                    if (kaynakAcik.Count == 0) return BadRequest(kaynakMasa.Adi + " masasında açık adisyon yok.");

                    // The target may have no open checks. In that case the merge behaves like a
                    // move that also sets the guest count.
                    var hedefAcik = ent.RestaurantAdisyonlar
                        .Where(a => a.Kapatildi != true && a.IptalEdildi != true && !a.KapanisZaman.HasValue && a.MasaId == hedefMasaId)
                        .ToList();

                    string dt = user?.AdiSoyadi ?? "Mobil";

                    // Each side uses the first positive guest count among its open checks, and the
                    // source falls back to 1. For example, source counts null and 3 with a target
                    // count of 2 give 3 + 2 = 5. With no target checks the result stays at the
                    // source count, which is always at least 1.
                    int kaynakKisi = kaynakAcik.Select(a => a.KisiSayisi.GetValueOrDefault()).FirstOrDefault(v => v > 0);
                    if (kaynakKisi <= 0) kaynakKisi = 1;

                    int hedefKisi = hedefAcik.Select(a => a.KisiSayisi.GetValueOrDefault()).FirstOrDefault(v => v > 0);
                    int yeniKisi = Math.Max(1, kaynakKisi + (hedefKisi > 0 ? hedefKisi : 0));

                    foreach (var ad in kaynakAcik)
                    {
                        try { ad.OncekiMasaId = kaynakMasaId; } catch { }
                        try
                        {
                            ad.MasaDegisimLogu = ad.MasaDegisimLogu + " | " + kaynakMasa.Adi + " -> " + hedefMasa.Adi + " (Birleştirme) - " + dt;
                            if (ad.MasaDegisimLogu.Length > 499) ad.MasaDegisimLogu = ad.MasaDegisimLogu.Substring(ad.MasaDegisimLogu.Length - 499);
                        }
                        catch { }
                        ad.MasaId = hedefMasaId;
                        // Every moved check gets the combined count. The loop below gives the
                        // target's existing checks the same value, so all open checks on the
                        // target end up with one shared count.
                        ad.KisiSayisi = yeniKisi;
                        try { ad.AdisyonYazmaZamani = DateTime.Now; } catch { }
                    }

                    foreach (var ad in hedefAcik)
                        ad.KisiSayisi = yeniKisi;

                    ent.SaveChanges();

                    Serilog.Log.Information("Masa birleştirildi. Kaynak:{K} Hedef:{H} Kullanici:{U}", kaynakMasa.Adi, hedefMasa.Adi, dt);
                    return Ok(new
                    {
                        Mesaj = kaynakMasa.Adi + " + " + hedefMasa.Adi + " birleştirildi.",
                        BirlestirilenAdisyonSayisi = kaynakAcik.Count,
                        YeniKisiSayisi = yeniKisi
                    });
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "PostMasaBirlestir Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }

        /// <summary>
        /// Locks every unclosed check on a table for the calling user and can also set a guest
        /// count. When the table has no check and a positive count is given, it first opens one.
        /// The call returns 409 Conflict when another user already holds the mobile lock.
        /// </summary>
        [System.Web.Http.HttpPost]
        public System.Web.Http.IHttpActionResult PostLockMobile(int masaId, int kisiSayisi = 0, int kisi = 0)
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);

            try
            {
                string rawBody = "";
                // The raw body is read only so it can appear in the log message, and any read
                // failure leaves it empty.
                try { rawBody = Request.Content.ReadAsStringAsync().Result; } catch { }

                using (auth.ErpSistem)
                using (auth.Erp)
                {
                    var ent = auth.Erp;

                    int kisiParam = 0;
                    // kisiSayisi wins over kisi. For example, kisiSayisi=0 and kisi=4 give 4,
                    // while a value of 0 in both leaves the count unchanged.
                    if (kisiSayisi > 0) kisiParam = kisiSayisi;
                    else if (kisi > 0) kisiParam = kisi;

                    // Only Kapatildi is checked here, so cancelled checks and checks that have a
                    // closing time but no Kapatildi flag are still included, unlike in the move
                    // and merge endpoints.
                    var adisyonlar = ent.RestaurantAdisyonlar.Where(a => a.MasaId == masaId && a.Kapatildi != true).ToList();

                    if (kisiParam > 0)
                    {
                        // The guest count is set before the lock check. On a conflict the method
                        // returns before its SaveChanges, so this change is not saved by this
                        // method.
                        foreach (var ad in adisyonlar) ad.KisiSayisi = kisiParam;
                    }

                    if (adisyonlar.Count == 0 && kisiParam > 0)
                    {
                        RestaurantMobilOrderHelper.EnsureOpenAdisyon(ent, masaId, auth.User, kisiParam);
                        // This query reads from the database, so it returns the new check only if
                        // EnsureOpenAdisyon has already saved it.
                        adisyonlar = ent.RestaurantAdisyonlar.Where(a => a.MasaId == masaId && a.Kapatildi != true).ToList();
                    }

                    // With no check to lock, the call still reports success but changes nothing.
                    if (adisyonlar.Count == 0)
                        return Ok("Kilitlendi (adisyon yok).");

                    var u = auth.User;
                    // Admin status comes from AdminYetki and is false when there is no user. It is
                    // passed to IsMobilKilitBaskasi.
                    bool isAdmin = (u != null) && (u.AdminYetki == true);

                    // All checks are tested before any lock is set, so a conflict on one check
                    // leaves every check unlocked.
                    foreach (var ad in adisyonlar)
                    {
                        string owner;
                        if (RestaurantMobilOrderHelper.IsMobilKilitBaskasi(ad, u.ID, isAdmin, out owner))
                            return Content(HttpStatusCode.Conflict, "Bu masa şu anda mobil uygulama üzerinden kullanılıyor. Kullanıcı: " + owner);
                    }

                    foreach (var ad in adisyonlar)
                        RestaurantMobilOrderHelper.SetMobilKilit(ad, u);

                    ent.SaveChanges();
                    // Both raw guest-count parameters are logged together with the URI and body.
                    try { Serilog.Log.Information("Mobil masa kilitleme. MasaId:{MasaId} kisiSayisi:{KisiSayisi} kisi:{Kisi} Uri:{Uri} Body:{Body} Kullanici:{User}", masaId, kisiSayisi, kisi, Request?.RequestUri?.ToString(), rawBody, auth.User?.AdiSoyadi); } catch { }
                    return Ok("Kilitlendi.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestTablesV1Controller PostLockMobile Hata"); } catch { }
                return BadRequest("Hata: " + ex.Message);
            }
        }
    }
}
