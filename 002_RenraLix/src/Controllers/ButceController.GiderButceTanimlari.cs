/*
 * Serves HTTP endpoints that list, read, create or update, and delete expense budget definitions
 * for the caller's company code. Each action authenticates first and gets two database contexts,
 * which are disposed when the action ends. Read and write actions return GiderButceTanimiViewModel
 * objects with realized totals from HesaplaGiderButceGerceklesen and, when a nonzero target
 * exists, a percentage of that target. Any exception is logged and turned into a generic
 * BadRequest.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Butce;
using RenraLix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ButceController : ApiController
    {
        /// <summary>
        /// Returns every definition of the caller's company ordered by Id, each with realized
        /// amount, ratio, balance and the two goods/services totals. Movements for all definitions
        /// are loaded in two queries up front instead of one query per definition.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGiderButceTanimlari()
        {
            // On failure the helper's own error response is returned before any database work
            // starts.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            // Both contexts come from the auth result and are disposed on every exit path,
            // including the early returns and the catch branch inside.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var db = authResult.Erp;
                    var sirketKodu = authResult.SirketKodu;

                    // Materialized with ToList so the Id list and the per-definition projection
                    // below work on memory.
                    var tanimlar = db.ButceTanimlari
                        .Where(x => x.SirketKodu == sirketKodu)
                        .OrderBy(x => x.Id)
                        .ToList();

                    var ids = tanimlar.Select(x => x.Id).ToList();
                    // With no definitions the query is skipped and an empty list is used. Document
                    // detail rows count only when they belong to the caller's company and point to
                    // one of the loaded budgets; a null Net is counted as 0.
                    var detayHareket = ids.Count == 0
                        ? new List<GiderButceHareketDto>()
                        : db.BelgeDetaylari
                            .Where(d => d.SirketKodu == sirketKodu && d.ButceId != null && ids.Contains(d.ButceId.Value))
                            .Select(d => new GiderButceHareketDto
                            {
                                ButceId = d.ButceId.Value,
                                Tutar = (d.Net ?? 0m),
                                Turu = d.Turu
                            })
                            .ToList();

                    // Unlike the detail rows, free movements with a null or empty company code
                    // also count here, as long as their budget Id is in the loaded set. A null
                    // Tutar becomes 0.
                    var serbestHareket = ids.Count == 0
                        ? new List<GiderButceHareketDto>()
                        : db.ButceSerbestHareket
                            .Where(h => h.ButceId != null && ids.Contains(h.ButceId.Value) && (h.SirketKodu == sirketKodu || h.SirketKodu == null || h.SirketKodu == ""))
                            .Select(h => new GiderButceHareketDto
                            {
                                ButceId = h.ButceId.Value,
                                Tutar = (h.Tutar ?? 0m),
                                Turu = h.Turu
                            })
                            .ToList();

                    // Runs in memory, so each definition filters the two preloaded lists instead
                    // of querying the database again.
                    var result = tanimlar.Select(x =>
                    {
                        decimal alinanHizmetMal, verilenHizmetMal, bakiye;
                        // This overload gets the preloaded movement lists and the definition Id,
                        // and fills the two goods/services totals and the balance through out
                        // parameters.
                        var gerceklesen = HesaplaGiderButceGerceklesen(detayHareket, serbestHareket, x.Id, out alinanHizmetMal, out verilenHizmetMal, out bakiye);
                        decimal? gerceklesmeOrani = null;
                        // A null or zero target leaves the ratio null, so no division by zero
                        // occurs. Example: target 2000, realized 500 gives 500 / 2000 * 100 =
                        // 25.00; realized 1 against 3 gives 33.33.
                        if (x.HarcamaHedefi.HasValue && x.HarcamaHedefi.Value != 0)
                            gerceklesmeOrani = Math.Round((gerceklesen / x.HarcamaHedefi.Value) * 100m, 2);
                        return new GiderButceTanimiViewModel
                        {
                            Id = x.Id,
                            Kodu = x.Kodu,
                            Adi = x.Adi,
                            Aktif = x.Aktif,
                            Aciklama = x.Aciklama,
                            HarcamaHedefi = x.HarcamaHedefi,
                            GerceklesenHedef = gerceklesen,
                            GerceklesmeOrani = gerceklesmeOrani,
                            Bakiye = bakiye,
                            AlinanHizmetMalTutari = alinanHizmetMal,
                            VerilenHizmetMalTutari = verilenHizmetMal,
                            Baslangic = x.Baslangic,
                            Bitis = x.Bitis,
                            TopluTanim = x.TopluTanim,
                            TopluAy = x.TopluAy,
                            TopluYil = x.TopluYil
                        };
                    }).ToList();

                    return Ok(result);
                }
                catch (Exception ex)
                {
                    // The logging call has its own empty catch, so a logging failure cannot
                    // replace the generic error response.
                    try { Serilog.Log.Error(ex, "ButceController GetGiderButceTanimlari Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Returns one definition with the same computed fields as the list endpoint. An Id owned
        /// by another company is reported as not found.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetGiderButceTanimiById(int id)
        {
            // Rejected before authentication, so a bad Id never opens a database connection.
            if (id <= 0)
                return BadRequest("Id zorunludur.");
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var record = authResult.Erp.ButceTanimlari.FirstOrDefault(t => t.Id == id && t.SirketKodu == authResult.SirketKodu);
                    if (record == null)
                        return BadRequest("Gider bütçe tanımı bulunamadı.");
                    decimal alinanHizmetMal, verilenHizmetMal, bakiye;
                    // This overload gets the context and company code instead of preloaded lists,
                    // and works for a single definition.
                    var gerceklesenHedef = HesaplaGiderButceGerceklesen(authResult.Erp, authResult.SirketKodu, record.Id, out alinanHizmetMal, out verilenHizmetMal, out bakiye);
                    decimal? gerceklemeOrani = null;
                    if (record.HarcamaHedefi.HasValue && record.HarcamaHedefi.Value != 0)
                        gerceklemeOrani = Math.Round((gerceklesenHedef / record.HarcamaHedefi.Value) * 100m, 2);
                    return Ok(new GiderButceTanimiViewModel
                    {
                        Id = record.Id,
                        Kodu = record.Kodu,
                        Adi = record.Adi,
                        Aktif = record.Aktif,
                        Aciklama = record.Aciklama,
                        HarcamaHedefi = record.HarcamaHedefi,
                        GerceklesenHedef = gerceklesenHedef,
                        GerceklesmeOrani = gerceklemeOrani,
                        Bakiye = bakiye,
                        AlinanHizmetMalTutari = alinanHizmetMal,
                        VerilenHizmetMalTutari = verilenHizmetMal,
                        Baslangic = record.Baslangic,
                        Bitis = record.Bitis,
                        TopluTanim = record.TopluTanim,
                        TopluAy = record.TopluAy,
                        TopluYil = record.TopluYil
                    });
                }
                catch (Exception ex)
                {
                    try { Serilog.Log.Error(ex, "ButceController GetGiderButceTanimiById Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// An Id of zero or less creates a new definition; a positive Id updates an existing one
        /// owned by the caller's company. The saved state is then returned with freshly computed
        /// totals.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCreateOrUpdateGiderButceTanimi([FromBody] CreateOrUpdateGiderButceTanimiRequest request)
        {
            // Name is the only required field; the code and all other fields may be empty or null.
            if (request == null)
                return BadRequest("İstek verisi boş olamaz.");
            if (string.IsNullOrWhiteSpace(request.Adi))
                return BadRequest("Ad zorunludur.");

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var db = authResult.Erp;
                    var sirketKodu = authResult.SirketKodu;
                    var kullanici = authResult.User;
                    // A missing user name falls back to an empty string for the audit fields and
                    // the log text.
                    var kullaniciAdi = authResult.User?.AdiSoyadi ?? "";

                    var isYeni = request.Id <= 0;
                    ButceTanimlari record;

                    if (isYeni)
                    {
                        // Company, creator and creation time are set only on insert. An update
                        // never changes them, so a record cannot move to another company.
                        record = new ButceTanimlari
                        {
                            SirketKodu = sirketKodu,
                            Ekleyen = kullaniciAdi,
                            EklemeTarihi = DateTime.Now
                        };
                        // The new record is attached before the duplicate-code check. If that
                        // check fails, the method returns without SaveChanges and the context is
                        // disposed, so nothing is stored.
                        db.ButceTanimlari.Add(record);
                    }
                    else
                    {
                        record = db.ButceTanimlari.FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == sirketKodu);
                        if (record == null)
                            return BadRequest("Gider bütçe tanımı bulunamadı.");
                        record.Duzenleyen = kullaniciAdi;
                        record.DuzenlemeTarihi = DateTime.Now;
                    }

                    // The code is trimmed. An empty code skips the uniqueness check, so several
                    // definitions may have no code.
                    var kodu = (request.Kodu ?? "").Trim();
                    if (!string.IsNullOrEmpty(kodu))
                    {
                        // Excludes the record's own Id so an update may keep its current code. For
                        // a new record request.Id is zero or negative, and the check covers all
                        // existing rows of the company.
                        var kodVarMi = db.ButceTanimlari.Any(x => x.SirketKodu == sirketKodu && x.Kodu == kodu && x.Id != request.Id);
                        if (kodVarMi)
                            return BadRequest("Bu kod ile kayıtlı başka bir bütçe tanımı var.");
                    }

                    record.Kodu = kodu;
                    record.Adi = request.Adi.Trim();
                    // A missing Aktif value defaults to true; every other field is copied as sent,
                    // including nulls.
                    record.Aktif = request.Aktif ?? true;
                    record.Aciklama = request.Aciklama;
                    record.HarcamaHedefi = request.HarcamaHedefi;
                    record.Baslangic = request.Baslangic;
                    record.Bitis = request.Bitis;
                    record.TopluTanim = request.TopluTanim;
                    record.TopluAy = request.TopluAy;
                    record.TopluYil = request.TopluYil;

                    // Saving first means the Id written to the log and returned below is the
                    // stored one, also for a new record.
                    db.SaveChanges();

                    if (isYeni)
                    {
                        // The insert and update log calls share the message format and numeric
                        // arguments and differ only in wording and in which trailing flag is set.
                        // They receive the same context, the company code and the user.
                        Erp.LogEkle("Gider Bütçe Tanımı Ekledi. Adı : " + record.Adi, string.Format("Gider Bütçe Tanımı Ekledi. Adı : {0} Kodu: {1} Id: {2}", record.Adi, record.Kodu, record.Id), 34, 1, record.Id, false, false, true, kullanici, sirketKodu, db);
                    }
                    else
                    {
                        Erp.LogEkle("Gider Bütçe Tanımı Değiştirdi. Adı : " + record.Adi, string.Format("Gider Bütçe Tanımı Değiştirdi. Adı : {0} Kodu: {1} Id: {2}", record.Adi, record.Kodu, record.Id), 34, 1, record.Id, false, true, false, kullanici, sirketKodu, db);
                    }

                    decimal alinanHizmetMal, verilenHizmetMal, bakiye;
                    // Computed after saving, so the response shows current movement totals next to
                    // the edited target.
                    var gerceklesenHedef = HesaplaGiderButceGerceklesen(db, sirketKodu, record.Id, out alinanHizmetMal, out verilenHizmetMal, out bakiye);
                    decimal? gerceklemeOrani = null;
                    if (record.HarcamaHedefi.HasValue && record.HarcamaHedefi.Value != 0)
                        gerceklemeOrani = Math.Round((gerceklesenHedef / record.HarcamaHedefi.Value) * 100m, 2);

                    return Ok(new GiderButceTanimiViewModel
                    {
                        Id = record.Id,
                        Kodu = record.Kodu,
                        Adi = record.Adi,
                        Aktif = record.Aktif,
                        Aciklama = record.Aciklama,
                        HarcamaHedefi = record.HarcamaHedefi,
                        GerceklesenHedef = gerceklesenHedef,
                        GerceklesmeOrani = gerceklemeOrani,
                        Bakiye = bakiye,
                        AlinanHizmetMalTutari = alinanHizmetMal,
                        VerilenHizmetMalTutari = verilenHizmetMal,
                        Baslangic = record.Baslangic,
                        Bitis = record.Bitis,
                        TopluTanim = record.TopluTanim,
                        TopluAy = record.TopluAy,
                        TopluYil = record.TopluYil
                    });
                }
                catch (Exception ex)
                {
                    try { Serilog.Log.Error(ex, "ButceController PostCreateOrUpdateGiderButceTanimi Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Deletes a definition only when its Id belongs to the caller's company and returns a
        /// message with the deleted Id. Otherwise it returns not found.
        /// </summary>
        [HttpDelete]
        public IHttpActionResult DeleteGiderButceTanimi(int id)
        {
            if (id <= 0)
                return BadRequest("Id zorunludur.");
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var db = authResult.Erp;
                    var record = db.ButceTanimlari.FirstOrDefault(x => x.Id == id && x.SirketKodu == authResult.SirketKodu);
                    if (record == null)
                        return BadRequest("Gider bütçe tanımı bulunamadı.");
                    // The removal is stored immediately. Any database error from it goes to the
                    // catch block and returns the generic error.
                    db.ButceTanimlari.Remove(record);
                    db.SaveChanges();
                    return Ok(new { Mesaj = "Gider bütçe tanımı silindi.", Id = id });
                }
                catch (Exception ex)
                {
                    try { Serilog.Log.Error(ex, "ButceController DeleteGiderButceTanimi Hata"); } catch { }
                    return BadRequest("Hata Oluştu!");
                }
            }
        }
    }
}
