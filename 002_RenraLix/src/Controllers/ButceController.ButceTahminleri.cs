/*
 * Serves web API actions that list, read, create or update, approve or unapprove, and delete
 * budget payment and collection forecasts for the signed-in user's company. Each action first
 * authenticates through AuthenticationHelper, then works inside the two ERP contexts it returns,
 * disposing both on exit. Each row query filters on the caller's SirketKodu. A forecast keeps its
 * target amount in either the Tahsilat or the Odeme column. The read paths rebuild the target type
 * from those columns and Turu, then add a realized amount and percentage from
 * HesaplaButceTahminGerceklesen. Create, update and approval save first and then write an audit
 * entry through Erp.LogEkle.
 */
using ErpEntityLibrary;
using RenraLix.Models.Butce;
using RenraLix.Utilities;
using Serilog;
using Log = Serilog.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Bütçe tahminleri CRUD.
    /// </summary>
    public partial class ButceController : ApiController
    {
        /// <summary>
        /// Bütçe tahminlerini ve gerçekleşen tutarları listeler.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetButceTahminleri()
        {
            // Authentication runs before any database work. A failed result is turned straight
            // into the error response and no context is opened.
            var authResult = global::RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return global::RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts come from the authentication result and are disposed when the block
            // ends, even when a return happens inside the try.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    var sirketKodu = authResult.SirketKodu;

                    // Newest forecasts come first because of the descending Id order.
                    var list = erp.ButceOdemeTahsilatTahminleri
                        .Where(x => x.SirketKodu == sirketKodu)
                        .OrderByDescending(x => x.Id)
                        .ToList();

                    // All of the company's account movements are loaded into memory once and
                    // projected to a small DTO, with null Turu, Borc, Alacak and Tutar turned into
                    // 0. This lets every forecast below compute its realized amount from the same
                    // list through the list-taking overload, instead of running one query per
                    // forecast.
                    var cariHareketList = erp.CariHareketleri
                        .Where(h => h.SirketKodu == sirketKodu)
                        .Select(h => new CariHareketOzetDto
                        {
                            Tarih = h.Tarih,
                            Turu = (int)(h.Turu ?? (short)0),
                            Borc = h.Borc ?? 0,
                            Alacak = h.Alacak ?? 0,
                            Tutar = h.Tutar ?? 0m
                        })
                        .ToList();

                    var result = list.Select(x =>
                    {
                        var tahsilat = x.Tahsilat ?? 0;
                        var odeme = x.Odeme ?? 0;
                        // Target type rule: any positive Tahsilat means a collection target. If
                        // both amounts are zero, Turu 1 still means collection, because the save
                        // path writes Turu 1 for Tahsilat and 2 for Odeme. Any other case is a
                        // payment target. Example: Tahsilat 0, Odeme 500 gives Odeme with target
                        // 500. Tahsilat 0, Odeme 0, Turu 1 gives Tahsilat with target 0.
                        bool hedefTahsilat = tahsilat > 0 || (tahsilat == 0 && odeme == 0 && x.Turu == 1);
                        decimal hedefTutar = hedefTahsilat ? tahsilat : odeme;
                        // The realized amount is matched on the forecast's date and its free-text
                        // TuruYazi, using the collection or payment side chosen above.
                        decimal gerceklesen = HesaplaButceTahminGerceklesen(cariHareketList, x.Tarih, x.TuruYazi, hedefTahsilat);

                        return new ButceTahminViewModel
                        {
                            Id = x.Id,
                            Tarih = x.Tarih,
                            Tur = x.TuruYazi,
                            HedefTuru = hedefTahsilat ? "Tahsilat" : "Odeme",
                            HedefTutar = hedefTutar,
                            GerceklesenTutar = gerceklesen,
                            GerceklesmeOrani = hedefTutar != 0 ? Math.Round((gerceklesen / hedefTutar) * 100, 2) : (decimal?)null,
                            Onaylandi = x.Onaylandi,
                            Aciklama = x.Aciklama
                        };
                    }).ToList();

                    return Ok(result);
                }
                catch (Exception ex)
                {
                    // Logging is wrapped in its own try so that a failing logger cannot replace
                    // the generic 400 response.
                    try { Log.Error(ex, "ButceController GetButceTahminleri Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Tek bütçe tahmini detayı.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetButceTahminById(int id)
        {
            // A non-positive id is rejected before authentication, so bad input costs no login or
            // database work.
            if (id <= 0)
                return BadRequest("Id zorunludur.");

            var authResult = global::RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return global::RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    // Matching on the company code as well as the Id means a row owned by another
                    // company is reported as not found.
                    var row = authResult.Erp.ButceOdemeTahsilatTahminleri
                        .FirstOrDefault(t => t.Id == id && t.SirketKodu == authResult.SirketKodu);

                    if (row == null)
                        return BadRequest("Bütçe tahmini bulunamadı.");

                    var tahsilat = row.Tahsilat ?? 0;
                    var odeme = row.Odeme ?? 0;
                    bool hedefTahsilat = tahsilat > 0 || (tahsilat == 0 && odeme == 0 && row.Turu == 1);
                    decimal hedefTutar = hedefTahsilat ? tahsilat : odeme;
                    // A single row uses the overload that takes the context and company code, not
                    // a preloaded movement list. The target type and ratio rules are the same as
                    // in the list action.
                    decimal gerceklesen = HesaplaButceTahminGerceklesen(authResult.Erp, authResult.SirketKodu, row.Tarih, row.TuruYazi, hedefTahsilat);
                    decimal? gerceklesmeOrani = hedefTutar != 0 ? Math.Round((gerceklesen / hedefTutar) * 100, 2) : (decimal?)null;

                    var result = new ButceTahminViewModel
                    {
                        Id = row.Id,
                        Tarih = row.Tarih,
                        Tur = row.TuruYazi,
                        HedefTuru = hedefTahsilat ? "Tahsilat" : "Odeme",
                        HedefTutar = hedefTutar,
                        GerceklesenTutar = gerceklesen,
                        GerceklesmeOrani = gerceklesmeOrani,
                        Onaylandi = row.Onaylandi,
                        Aciklama = row.Aciklama
                    };
                    return Ok(result);
                }
                catch (Exception ex)
                {
                    try { Log.Error(ex, "ButceController GetButceTahminById Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Bütçe tahmini oluşturur veya günceller. Id = 0 ise yeni kayıt.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCreateOrUpdateButceTahmin([FromBody] CreateOrUpdateButceTahminRequest request)
        {
            // All request checks run before authentication. This covers a missing body, a missing
            // date, a blank Tur after trimming, a HedefTuru other than Odeme or Tahsilat
            // (case-insensitive), and a negative HedefTutar.
            if (request == null)
                return BadRequest("İstek verisi boş olamaz.");

            if (!request.Tarih.HasValue)
                return BadRequest("Tarih zorunludur.");

            var turu = (request.Tur ?? "").Trim();
            if (string.IsNullOrEmpty(turu))
                return BadRequest("Tur zorunludur.");

            var hedefTuru = (request.HedefTuru ?? "").Trim();
            if (!hedefTuru.Equals("Odeme", StringComparison.OrdinalIgnoreCase) && !hedefTuru.Equals("Tahsilat", StringComparison.OrdinalIgnoreCase))
                return BadRequest("HedefTuru zorunludur. Değer: Odeme veya Tahsilat.");

            if (request.HedefTutar < 0)
                return BadRequest("HedefTutar negatif olamaz.");

            var authResult = global::RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return global::RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    string sirketKodu = authResult.SirketKodu;
                    ErpEntityLibrary.Kullanicilar kullanici = authResult.User;
                    // Any Id of zero or less means insert. A positive Id must match an existing
                    // row of the same company.
                    bool ekleme = request.Id <= 0;
                    bool hedefTahsilat = hedefTuru.Equals("Tahsilat", StringComparison.OrdinalIgnoreCase);

                    ButceOdemeTahsilatTahminleri row;
                    if (ekleme)
                    {
                        // New rows start unapproved and are added to the set, so SaveChanges
                        // inserts them. Updating an existing row leaves its approval fields
                        // untouched.
                        row = new ButceOdemeTahsilatTahminleri { SirketKodu = sirketKodu, Onaylandi = false };
                        erp.ButceOdemeTahsilatTahminleri.Add(row);
                    }
                    else
                    {
                        row = erp.ButceOdemeTahsilatTahminleri
                            .FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == sirketKodu);
                        if (row == null)
                            return BadRequest("Bütçe tahmini bulunamadı.");
                    }

                    row.Tarih = request.Tarih;
                    // The target is stored on one side only, with the other side set to 0. Turu
                    // records the side (1 collection, 2 payment), so the read paths still find the
                    // right side when HedefTutar is 0. Example: Tahsilat with 300 stores Turu 1,
                    // Tahsilat 300, Odeme 0.
                    row.Turu = hedefTahsilat ? 1 : 2;
                    row.TuruYazi = turu;
                    row.Tahsilat = hedefTahsilat ? request.HedefTutar : 0;
                    row.Odeme = hedefTahsilat ? 0 : request.HedefTutar;
                    row.Aciklama = request.Aciklama;

                    // The audit entries below reference row.Id, so they are written after the
                    // save.
                    erp.SaveChanges();

                    if (ekleme)
                    {
                        var adi = "Bütçe Tahmini Ekledi. Tür : " + row.TuruYazi;
                        var aciklama = string.Format("Bütçe Tahmini Ekledi. Tür : {0} HedefTuru: {1} Id: {2}", row.TuruYazi, hedefTahsilat ? "Tahsilat" : "Odeme", row.Id);
                        // The insert and update log calls pass the same arguments except for the
                        // two boolean flags just before the user.
                        global::RenraLix.Utilities.Erp.LogEkle(adi, aciklama, 34, 1, row.Id, false, false, true, kullanici, sirketKodu, erp);
                    }
                    else
                    {
                        var adi = "Bütçe Tahmini Değiştirdi. Tür : " + row.TuruYazi;
                        var aciklama = string.Format("Bütçe Tahmini Değiştirdi. Tür : {0} HedefTuru: {1} Id: {2}", row.TuruYazi, hedefTahsilat ? "Tahsilat" : "Odeme", row.Id);
                        global::RenraLix.Utilities.Erp.LogEkle(adi, aciklama, 34, 1, row.Id, false, true, false, kullanici, sirketKodu, erp);
                    }

                    // Realized amount is computed after saving, so the response shows the row as
                    // stored now.
                    decimal gerceklesen = HesaplaButceTahminGerceklesen(erp, sirketKodu, row.Tarih, row.TuruYazi, hedefTahsilat);
                    // The ratio divides by the requested amount rather than re-reading the row. It
                    // follows the same rounding and zero-target null rule as the read paths.
                    decimal? gerceklesmeOrani = request.HedefTutar != 0 ? Math.Round((gerceklesen / request.HedefTutar) * 100, 2) : (decimal?)null;

                    var result = new ButceTahminViewModel
                    {
                        Id = row.Id,
                        Tarih = row.Tarih,
                        Tur = row.TuruYazi,
                        HedefTuru = hedefTahsilat ? "Tahsilat" : "Odeme",
                        HedefTutar = request.HedefTutar,
                        GerceklesenTutar = gerceklesen,
                        GerceklesmeOrani = gerceklesmeOrani,
                        Onaylandi = row.Onaylandi,
                        Aciklama = row.Aciklama
                    };

                    return Ok(result);
                }
                catch (Exception ex)
                {
                    try { Log.Error(ex, "ButceController PostCreateOrUpdateButceTahmin Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Bütçe tahmini onay / onay kaldırma. Onaylandığında Onaylayan = giriş yapan kullanıcı, Onay Tarihi = şu an set edilir; kaldırıldığında ikisi de temizlenir.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostButceTahminOnay([FromBody] PostButceTahminOnayRequest request)
        {
            // A missing body and a non-positive Id share one error message.
            if (request == null || request.Id <= 0)
                return BadRequest("Id zorunludur.");

            var authResult = global::RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return global::RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    var row = erp.ButceOdemeTahsilatTahminleri
                        .FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == authResult.SirketKodu);

                    if (row == null)
                        return BadRequest("Bütçe tahmini bulunamadı.");

                    // Approving records the user's full name, or an empty string when there is no
                    // user, and the current local time. Removing approval clears both fields to
                    // null.
                    row.Onaylandi = request.Onaylandi;
                    if (request.Onaylandi)
                    {
                        row.Onaylayan = authResult.User?.AdiSoyadi ?? "";
                        row.OnayTarihi = DateTime.Now;
                    }
                    else
                    {
                        row.Onaylayan = null;
                        row.OnayTarihi = null;
                    }
                    // The state change is saved before the audit entry, which goes through the
                    // update log flags whichever way the approval went.
                    erp.SaveChanges();

                    var durumText = request.Onaylandi ? "Onaylandı" : "Onay Kaldırıldı";
                    var adi = "Bütçe Tahmin Onayladı. " + durumText;
                    var aciklama = string.Format("Bütçe Tahmin Onayladı. {0} Tür : {1} Id: {2}", durumText, row.TuruYazi, row.Id);
                    global::RenraLix.Utilities.Erp.LogEkle(adi, aciklama, 34, 1, row.Id, false, true, false, authResult.User, authResult.SirketKodu, erp);

                    // The response is built the same way as in the detail action, so the client
                    // gets the refreshed row with its realized figures.
                    var tahsilat = row.Tahsilat ?? 0;
                    var odeme = row.Odeme ?? 0;
                    bool hedefTahsilat = tahsilat > 0 || (tahsilat == 0 && odeme == 0 && row.Turu == 1);
                    decimal hedefTutar = hedefTahsilat ? tahsilat : odeme;
                    decimal gerceklesen = HesaplaButceTahminGerceklesen(erp, authResult.SirketKodu, row.Tarih, row.TuruYazi, hedefTahsilat);
                    decimal? gerceklesmeOrani = hedefTutar != 0 ? Math.Round((gerceklesen / hedefTutar) * 100, 2) : (decimal?)null;

                    var result = new ButceTahminViewModel
                    {
                        Id = row.Id,
                        Tarih = row.Tarih,
                        Tur = row.TuruYazi,
                        HedefTuru = hedefTahsilat ? "Tahsilat" : "Odeme",
                        HedefTutar = hedefTutar,
                        GerceklesenTutar = gerceklesen,
                        GerceklesmeOrani = gerceklesmeOrani,
                        Onaylandi = row.Onaylandi,
                        Aciklama = row.Aciklama
                    };
                    return Ok(result);
                }
                catch (Exception ex)
                {
                    try { Log.Error(ex, "ButceController PostButceTahminOnay Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary> Bütçe tahmini siler. </summary>
        [HttpDelete]
        public IHttpActionResult DeleteButceTahmin(int id)
        {
            // Deletion needs a positive id and a row owned by the caller's company. No LogEkle
            // audit entry is written for deletes.
            if (id <= 0)
                return BadRequest("Id zorunludur.");

            var authResult = global::RenraLix.Helpers.AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return global::RenraLix.Helpers.AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    var row = erp.ButceOdemeTahsilatTahminleri
                        .FirstOrDefault(x => x.Id == id && x.SirketKodu == authResult.SirketKodu);

                    if (row == null)
                        return BadRequest("Bütçe tahmini bulunamadı.");

                    // Remove followed by SaveChanges deletes the row permanently. The response
                    // echoes the requested id.
                    erp.ButceOdemeTahsilatTahminleri.Remove(row);
                    erp.SaveChanges();
                    return Ok(new { message = "Bütçe tahmini silindi.", id = id });
                }
                catch (Exception ex)
                {
                    try { Log.Error(ex, "ButceController DeleteButceTahmin Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Verilen plasiyerlerin şirkete ait belge detaylarından gerçekleşen tutarı hesaplar.
        /// </summary>
        private static decimal HesaplaGerceklesen(Erp_EntitiyEntities erp, string sirketKodu, List<int> plasiyerIdler, DateTime? tarihBas, DateTime? tarihBit, string hedefTur)
        {
            // A null or empty plasiyer list yields 0 without touching the database.
            if (plasiyerIdler == null || plasiyerIdler.Count == 0)
                return 0;

            // Non-positive ids are dropped and duplicates removed. For example, [3, 3, 0, -1, 5]
            // becomes [3, 5]. If nothing is left, the result is 0.
            var plasiyerIdlerDistinct = plasiyerIdler.Where(x => x > 0).Distinct().ToList();
            if (plasiyerIdlerDistinct.Count == 0)
                return 0;

            // The query filters only by company. Every detail row of the company is loaded into
            // memory, with null Net, Brut and AnaMiktari turned into 0. Narrowing by plasiyer,
            // date range and hedefTur happens in the overload that receives this list.
            var detayQuery = erp.BelgeDetaylari
                .Where(d => d.SirketKodu == sirketKodu)
                .Select(d => new BelgeDetayOzetDto
                {
                    PlasiyerId = d.PlasiyerId,
                    Turu = (int?)d.Turu,
                    Tarih = d.Tarih,
                    GirisCikisKodu = (int?)d.GirisCikisKodu,
                    Net = d.Net ?? 0,
                    Brut = d.Brut ?? 0,
                    AnaMiktari = d.AnaMiktari ?? 0
                })
                .ToList();

            return HesaplaGerceklesen(detayQuery, plasiyerIdlerDistinct, tarihBas, tarihBit, hedefTur);
        }
    }
}
