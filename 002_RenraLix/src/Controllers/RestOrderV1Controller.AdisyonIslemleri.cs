/*
 * Exposes mobile restaurant endpoints that queue a table's kitchen lines for printing, set a bill
 * note, reassign a bill's waiter, open a new bill on a table and list waiter users. Every action
 * first authenticates through AuthenticationHelper, which also supplies the user and the two
 * database contexts the action then disposes. Writes go through the Erp context and are saved
 * before an audit entry through Utilities.Erp.LogEkle, whose failure is swallowed so it does not
 * change the response. Any other exception is logged with Serilog and returned as a 400 carrying
 * the exception message.
 */
using RenraLix.Helpers;
using RenraLix.Models.Restaurant;
using ErpEntityLibrary;
using System;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        /// <summary>
        /// Turns selected bill lines into a kitchen print request for their table. It counts the
        /// lines still pending, finds the table from the first pending line's bill, and opens a
        /// print record unless a recent unfinished one exists. It then hands the selected ids to
        /// the helper that marks the lines.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostKitchenLines")]
        public IHttpActionResult PostKitchenLines([FromBody] RestaurantKitchenLines req)
        {
            // Authentication runs before the body is checked, so an unauthenticated caller gets
            // the auth error even when the list is empty.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // A null body, a null list and an empty list are all rejected before any database
            // access.
            if (req == null || req.DetayIdler == null || req.DetayIdler.Count == 0)
                return BadRequest("DetayIdler listesi boş.");

            try
            {
                // Both contexts come from the authentication result and are disposed when the
                // block exits, including on the early returns below.
                using (var db = authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    // Detaylardan MasaId'yi bul
                    int? masaId = null;
                    int bekleyen = 0;
                    // Ids are processed one by one. Missing ids and lines already written to the
                    // kitchen are skipped, and a duplicated id is counted twice. Example: ids [5,
                    // 5, 9] with 9 already written give bekleyen = 2.
                    foreach (var id in req.DetayIdler)
                    {
                        var detay = erp.RestaurantAdisyonDetay.FirstOrDefault(d => d.Id == id);
                        if (detay == null) continue;
                        if (detay.MutfakYazildi == true) continue;
                        bekleyen++;
                        // The table is resolved only once, from the first pending line whose bill
                        // has a MasaId. Later lines do not change it, even if they belong to
                        // another table.
                        if (masaId == null && detay.AdisyonId != null)
                        {
                            var adisyon = erp.RestaurantAdisyonlar.FirstOrDefault(a => a.Id == detay.AdisyonId.Value);
                            if (adisyon != null && adisyon.MasaId != null)
                                masaId = adisyon.MasaId.Value;
                        }
                    }

                    // Reached when every selected id is missing or already written.
                    if (bekleyen == 0)
                        return BadRequest("Yazılacak ürün yok (seçili satırlar zaten mutfağa yazılmış).");

                    if (masaId == null || masaId.Value <= 0)
                        return BadRequest("Masa bulunamadı.");

                    // Masaya ait tüm bekleyen mutfak satırları için yazdırma kaydı aç
                    var rp = erp.RestaurantParametreleri.FirstOrDefault();
                    // A missing parameter row or a missing printer name leaves the printer field
                    // empty rather than failing.
                    string defaultPrinter = rp?.AdisyonYazicisi ?? "";
                    var now = DateTime.Now;
                    // Sets the reuse window. An unfinished record for this table and type 2
                    // stamped after now minus 20 seconds suppresses a new one. Example: at
                    // 12:00:30, a record from 12:00:15 is reused, but one from 12:00:05 is not.
                    var tarihBasKont = now.AddSeconds(-20);

                    var mevcutYaz = erp.RestaurantYazdirmalari
                        .Where(f => f.YazdirilacakBelgeId == masaId.Value
                                 && f.YazdirilacakBelgeTuru == 2
                                 && f.Basarili != true
                                 && f.YazdirmaZamani > tarihBasKont)
                        .FirstOrDefault();

                    // The new record uses the table id as the document id and the same type value
                    // 2 that the lookup above filters on, so a repeat request within the window
                    // finds it.
                    if (mevcutYaz == null)
                    {
                        // Yeni yazdırma kaydı oluştur
                        erp.RestaurantYazdirmalari.Add(new RestaurantYazdirmalari
                        {
                            YaziciAdi = defaultPrinter,
                            Yazdiran = authResult.User.AdiSoyadi,
                            YazdirmaZamani = DateTime.Now,
                            Basarili = false,
                            YazdirilacakBelgeId = masaId.Value,
                            YazdirilacakBelgeTuru = 2
                        });
                        // Saved immediately, before the lines are marked, so the print record
                        // exists even if the marking step throws.
                        erp.SaveChanges();
                    }

                    // Seçili satırları işaretle
                    RestaurantMobilOrderHelper.MarkKitchenLinesAsPrinted(erp, req.DetayIdler, authResult.User);

                    // The empty catch keeps a logging failure from turning the already saved work
                    // into an error response.
                    try { Utilities.Erp.LogEkle("Mobil Seçili Mutfak Yazım",
                        $"MasaId:{masaId} DetayIdler:{string.Join(",", req.DetayIdler)} Bekleyen:{bekleyen}",
                        99, 1, masaId.Value, false, false, true, authResult.User, authResult.User.AktifSirket, erp); } catch { }

                    // The reported count is bekleyen, not the length of DetayIdler, so skipped and
                    // already written ids are excluded.
                    return Ok($"{bekleyen} satır mutfak kuyruğuna alındı.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostKitchenLines Hata"); } catch { }
                return BadRequest($"Hata: {ex.Message}");
            }
        }

        /// <summary>
        /// Sets or clears the free-text note of one bill. adisyonId and not are simple parameters,
        /// which Web API binds from the query string by default. Only users with AdminYetki get
        /// past the 403 check.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostAdisyonNot")]
        public IHttpActionResult PostAdisyonNot(int adisyonId, string not = "")
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                using (var db = authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    var user = authResult.User;
                    if (user.AdminYetki != true)
                        return Content(System.Net.HttpStatusCode.Forbidden, "Yetkileriniz Yetersiz! Masa notu yalnızca yönetici ekleyebilir.");

                    var adisyon = erp.RestaurantAdisyonlar.Where(a => a.Id == adisyonId).FirstOrDefault();
                    if (adisyon == null)
                        return BadRequest("Adisyon bulunamadı. Id=" + adisyonId);

                    // Empty or whitespace-only input clears the note to null. Anything else is
                    // stored trimmed, so "  pencere " becomes "pencere".
                    adisyon.Aciklama = string.IsNullOrWhiteSpace(not) ? null : not.Trim();
                    erp.SaveChanges();

                    return Ok("Adisyon notu güncellendi.");
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostAdisyonNot Hata"); } catch { }
                return BadRequest($"Hata: {ex.Message}");
            }
        }

        /// <summary>
        /// Reassigns the bill's opening user to another user record, storing both the id and the
        /// display name copied from that user.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostChangeGarson")]
        public IHttpActionResult PostChangeGarson([FromBody] RestaurantChangeGarson req)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Ids of zero or below are rejected before the database is touched.
            if (req == null || req.AdisyonId <= 0 || req.KullaniciId <= 0)
                return BadRequest("Geçersiz istek: AdisyonId ve KullaniciId gerekli.");

            try
            {
                using (var db = authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    var adisyon = erp.RestaurantAdisyonlar.Where(a => a.Id == req.AdisyonId).FirstOrDefault();
                    if (adisyon == null)
                        return BadRequest("Adisyon bulunamadı. Id=" + req.AdisyonId);

                    var kullanici = erp.Kullanicilar.Where(k => k.ID == req.KullaniciId).FirstOrDefault();
                    if (kullanici == null)
                        return BadRequest("Kullanıcı bulunamadı. Id=" + req.KullaniciId);

                    // The old name is captured before the overwrite, for the audit text only. A
                    // null name logs as empty.
                    var eskiGarson = adisyon.AdisyonAcanKullaniciAdi ?? "";
                    adisyon.AdisyonAcanKullaniciId = kullanici.ID;
                    adisyon.AdisyonAcanKullaniciAdi = kullanici.AdiSoyadi;
                    erp.SaveChanges();

                    try { Utilities.Erp.LogEkle("Mobil Garson Değiştir",
                        $"AdisyonId:{req.AdisyonId} EskiGarson:{eskiGarson} YeniGarson:{kullanici.AdiSoyadi}",
                        99, 1, req.AdisyonId, false, false, true, authResult.User, authResult.User.AktifSirket, erp); } catch { }

                    return Ok("Garson değiştirildi: " + kullanici.AdiSoyadi);
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostChangeGarson Hata"); } catch { }
                return BadRequest($"Hata: {ex.Message}");
            }
        }

        /// <summary>
        /// Opens an empty bill on a table and returns its new Id as the response text. Allowed for
        /// admins or for users holding the bill-closing permission.
        /// </summary>
        [HttpPost]
        [Route("RestOrderV1/PostNewAdisyon")]
        public IHttpActionResult PostNewAdisyon(int masaId)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            if (masaId <= 0)
                return BadRequest("Geçersiz masa kimliği.");

            try
            {
                using (var db = authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    var user = authResult.User;
                    if (user.AdminYetki != true && user.FastSellRestaurantAdisyonKapat != true)
                        return Content(System.Net.HttpStatusCode.Forbidden, "Yetkileriniz Yetersiz! Yeni adisyon açmak için adisyon kapatma yetkisi gereklidir.");

                    // 8 adisyon limitini kontrol et
                    int acikAdisyonSayisi = erp.RestaurantAdisyonlar
                        .Count(a => a.MasaId == masaId && a.Kapatildi != true);
                    // A bill counts as open unless Kapatildi is true, so null also counts. With 7
                    // open bills the request passes and creates the 8th; with 8 it is rejected.
                    if (acikAdisyonSayisi >= 8)
                        return BadRequest("Bu masada zaten 8 adisyon açık, daha fazla açılamaz.");

                    // The bill starts unclosed, with the caller as opener and one guest.
                    var adisyon = new RestaurantAdisyonlar();
                    adisyon.Kapatildi = false;
                    adisyon.MasaId = masaId;
                    adisyon.AdisyonAcanKullaniciAdi = user.AdiSoyadi;
                    adisyon.AdisyonAcanKullaniciId = user.ID;
                    adisyon.AcilisZaman = DateTime.Now;
                    adisyon.KisiSayisi = 1;
                    erp.RestaurantAdisyonlar.Add(adisyon);
                    // Saving before logging and returning lets the log text and the response use
                    // the Id that Entity Framework writes back when the key is store-generated.
                    erp.SaveChanges();

                    // MevcutSayi is the open count including the bill just created.
                    try { Utilities.Erp.LogEkle("Mobil Yeni Adisyon",
                        $"MasaId:{masaId} YeniAdisyonId:{adisyon.Id} MevcutSayi:{acikAdisyonSayisi + 1}",
                        99, 1, adisyon.Id, false, false, true, user, user.AktifSirket, erp); } catch { }

                    return Ok(adisyon.Id.ToString());
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller PostNewAdisyon Hata"); } catch { }
                return BadRequest($"Hata: {ex.Message}");
            }
        }

        /// <summary>
        /// Lists users flagged as waiters, ordered by name, under both route names. Each item
        /// reports RestaurantGarson as true because only flagged users are selected.
        /// </summary>
        [HttpGet]
        [Route("RestOrderV1/GetKullanicilar")]
        [Route("RestOrderV1/GetGarsonlar")] // geriye uyumluluk
        public IHttpActionResult GetKullanicilar()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                using (var db = authResult.ErpSistem)
                using (var erp = authResult.Erp)
                {
                    // Garson olarak işaretli kullanıcıları döndür (mobil garson değiştirme için liste)
                    try
                    {
                        // The raw SQL treats a NULL flag as 0, so only rows with the flag set to 1
                        // are returned. Rows map to GarsonKullaniciDto, then to an anonymous
                        // shape.
                        var list = erp.Database.SqlQuery<GarsonKullaniciDto>(
                                "SELECT ID AS Id, AdiSoyadi, KullaniciAdi, CAST(ISNULL(RestaurantGarson,0) AS bit) AS RestaurantGarson FROM Kullanicilar WHERE ISNULL(RestaurantGarson,0) = 1 ORDER BY AdiSoyadi")
                            .ToList();
                        return Ok(list.Select(k => new { Id = k.Id, AdiSoyadi = k.AdiSoyadi, KullaniciAdi = k.KullaniciAdi, RestaurantGarson = true }));
                    }
                    catch
                    {
                        // Fallback: alan yoksa eski sorgu
                        var list = erp.Kullanicilar
                            .Where(k => (k.RestaurantGarson ?? false) == true)
                            .OrderBy(k => k.AdiSoyadi)
                            .Select(k => new { Id = k.ID, AdiSoyadi = k.AdiSoyadi, KullaniciAdi = k.KullaniciAdi, RestaurantGarson = true })
                            .ToList();
                        // The fallback applies the same filter and ordering through LINQ and
                        // returns the same field names, so the caller sees one shape whichever
                        // path ran.
                        return Ok(list);
                    }
                }
            }
            catch (Exception ex)
            {
                try { Serilog.Log.Error(ex, "RestOrderV1Controller GetKullanicilar Hata"); } catch { }
                return BadRequest($"Hata: {ex.Message}");
            }
        }
    }
}
