/*
 * Web API actions that maintain target headers in REPORT_TBL_RAPORHEDEF with their per-Plasiyer
 * detail rows, and the product-group rows in ST_TABLO_RAPOR_URUNGRUP that a header can name. Every
 * action validates its input, then calls AuthenticationHelper.AuthenticateAndSetupDatabase, and
 * only on success uses the returned Erp context and company code; both contexts are disposed when
 * the action ends. Every read and write is filtered by that company code, so one company cannot
 * see or change another's rows. The header save runs in a database transaction: upsert the header,
 * save to obtain its ID, replace all detail rows, store the summed target, commit, then rebuild
 * the response with realized amounts from HesaplaGerceklesen. Product groups are listed, fetched,
 * upserted with a per-company unique name, and deleted without a transaction.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Butce;
using RenraLix.Models.Common;
using RenraLix.Utilities;
using Serilog;
using Log = Serilog.Log;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ButceController : ApiController
    {
        /// <summary>
        /// Creates a header when request.Id is zero or negative, otherwise updates the company's
        /// existing header. Detail rows are always replaced in full. The response carries realized
        /// amounts and percentages computed after commit.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCreateOrUpdateSatisButcesi([FromBody] CreateOrUpdateSatisButcesiRequest request)
        {
            // Checks that need no database run before authentication, so a malformed request never
            // opens a context.
            if (request == null)
            {
                return BadRequest("İstek verisi boş olamaz.");
            }

            if (string.IsNullOrWhiteSpace(request.Adi))
            {
                return BadRequest("Bütçe adı zorunludur.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            // Both contexts from the authentication result are disposed on every exit path,
            // including the early BadRequest returns inside the transaction.
            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var erp = authResult.Erp;
                var sirketKodu = authResult.SirketKodu;
                var kullanici = authResult.User;

                // Any return before Commit leaves the transaction uncommitted, and disposing it
                // undoes the work. For example, a new header already inserted by the first
                // SaveChanges is undone if a later detail row fails validation.
                using (var transaction = erp.Database.BeginTransaction())
                {
                    try
                    {
                        REPORT_TBL_RAPORHEDEF header;
                        bool isNew = request.Id <= 0;

                        // The creator fields are set only on insert and the editor fields only on
                        // update. A null user leaves those fields null.
                        if (isNew)
                        {
                            header = new REPORT_TBL_RAPORHEDEF
                            {
                                SIRKETNO = sirketKodu,
                                EkleyenKullaniciAdiSoyadi = kullanici?.AdiSoyadi,
                                EkleyenKullaniciId = kullanici?.ID,
                                EklemeZamani = DateTime.Now
                            };
                            erp.REPORT_TBL_RAPORHEDEF.Add(header);
                        }
                        else
                        {
                            // The lookup also filters on SIRKETNO. An Id belonging to another
                            // company is reported as not found rather than updated.
                            header = erp.REPORT_TBL_RAPORHEDEF
                                .FirstOrDefault(x => x.ID == request.Id && x.SIRKETNO == sirketKodu);

                            if (header == null)
                            {
                                return BadRequest("Satış bütçesi bulunamadı.");
                            }

                            header.DuzeltenKullaniciAdiSoyadi = kullanici?.AdiSoyadi;
                            header.DuzeltenKullaniciId = kullanici?.ID;
                            header.DuzeltmeZamani = DateTime.Now;
                        }

                        header.ADI = request.Adi.Trim();
                        // A null product group becomes an empty string so it can be trimmed. A
                        // blank or whitespace-only value skips the existence check and is stored
                        // as null.
                        string urunGrup = (request.UrunGrup ?? "").Trim();

                        if (urunGrup != "")
                        {
                            // The name must exactly match a grupadi of the same company after
                            // trimming. Rows are linked only by that name and never by the group's
                            // Id.
                            bool urunGrupVar = erp.ST_TABLO_RAPOR_URUNGRUP
                                .Any(x => x.SirketKodu == sirketKodu
                                       && x.grupadi == urunGrup);

                            if (!urunGrupVar)
                            {
                                return BadRequest("Seçilen ürün grubu bulunamadı. GetUrunGruplari listesinden seçiniz.");
                            }
                        }

                        header.URUN_GRUP = string.IsNullOrEmpty(urunGrup) ? null : urunGrup;
                        header.HEDEF_TUR = request.HedefTur;
                        header.TAKIPTE = request.Takipte;
                        header.LISTE_DISI = request.ListeDisi;
                        header.ANA_HEDEF = request.AnaHedef;
                        header.TARIH_BAS = request.TarihBas;
                        header.TARIH_BIT = request.TarihBit;
                        // PRIMID is cleared on every save, so a link set elsewhere does not
                        // survive an edit through this action.
                        header.PRIMID = null;

                        // This first save gives a new header its database ID. header.ID is needed
                        // next as HEDEF_REF for both the old-detail lookup and the new rows. For a
                        // new header the lookup finds nothing.
                        erp.SaveChanges();

                        // Eski detaylar temizleniyor
                        var eskiDetaylar = erp.REPORT_TBL_RAPORHEDEFDETAY
                            .Where(d => d.HEDEF_REF == header.ID)
                            .ToList();

                        // Existing details are marked for removal here and deleted only by the
                        // second SaveChanges. Replaced rows therefore get new IDs.
                        if (eskiDetaylar.Count > 0)
                        {
                            erp.REPORT_TBL_RAPORHEDEFDETAY.RemoveRange(eskiDetaylar);
                        }

                        // A missing list is treated as empty. The header is then saved with no
                        // details and HEDEF_TOP is 0.
                        var gelenDetaylar = request.Detaylar ?? new List<SatisButcesiDetayRequest>();
                        decimal toplamHedef = 0;

                        foreach (var item in gelenDetaylar)
                        {
                            // A row with no PlasiyerId and a null or zero Hedef is treated as
                            // blank and skipped silently. A row with no PlasiyerId but a nonzero
                            // Hedef is rejected by the next check.
                            if (item.PlasiyerId <= 0 && (item.Hedef ?? 0) == 0)
                            {
                                continue;
                            }

                            if (item.PlasiyerId <= 0)
                            {
                                return BadRequest("Detay satırında PlasiyerId zorunludur.");
                            }

                            // A null PrimOran is allowed and stored as null. Only negative values
                            // are rejected.
                            if (item.PrimOran.HasValue && item.PrimOran.Value < 0)
                            {
                                return BadRequest("PrimOran negatif olamaz.");
                            }

                            // The Plasiyer must belong to the same company. The detail stores its
                            // Kodu rather than its ID, and the response maps the code back to an
                            // ID.
                            var plasiyer = erp.Plasiyer
                                .FirstOrDefault(p => p.PlasiyerId == item.PlasiyerId && p.SirketKodu == sirketKodu);

                            if (plasiyer == null)
                            {
                                return BadRequest("Plasiyer bulunamadı. PlasiyerId: " + item.PlasiyerId);
                            }

                            // A valid row with a null Hedef is stored as 0. Duplicate PlasiyerId
                            // values are not merged: each produces its own row and adds to the
                            // total. For example, rows with Hedef 1000 and 500 give HEDEF_TOP
                            // 1500.
                            decimal hedef = item.Hedef ?? 0;
                            toplamHedef += hedef;

                            erp.REPORT_TBL_RAPORHEDEFDETAY.Add(new REPORT_TBL_RAPORHEDEFDETAY
                            {
                                HEDEF_REF = header.ID,
                                ST_KOD = plasiyer.Kodu,
                                HEDEF = hedef,
                                PRIMID = null,
                                PRIMDETAYID = null,
                                PRIMORAN = item.PrimOran
                            });
                        }

                        header.HEDEF_TOP = toplamHedef;

                        // This save writes the detail removals, the new detail rows and HEDEF_TOP
                        // together, still inside the transaction.
                        erp.SaveChanges();

                        // Both LogEkle calls get the same numeric arguments. They differ only in
                        // the message text and in the order of the three boolean flags, so the
                        // insert and update branches must keep their flags distinct.
                        if (isNew)
                        {
                            string back = "Satış Bütçesi Ekledi. Bütçe Adı : " + header.ADI;
                            string text = string.Format(
                                "Satış Bütçesi Ekledi. Bütçe Adı : {0} Id: {1}",
                                header.ADI,
                                header.ID);

                            Erp.LogEkle(back, text, 34, 1, header.ID, false, false, true, kullanici, sirketKodu, erp);
                        }
                        else
                        {
                            string back = "Satış Bütçesi Değiştirdi. Bütçe Adı : " + header.ADI;
                            string text = string.Format(
                                "Satış Bütçesi Değiştirdi. Bütçe Adı : {0} Id: {1}",
                                header.ADI,
                                header.ID);

                            Erp.LogEkle(back, text, 34, 1, header.ID, false, true, false, kullanici, sirketKodu, erp);
                        }

                        // The commit happens before the response is built. A failure while
                        // building the response goes to the catch after the data is already
                        // committed, and the rollback there is swallowed.
                        transaction.Commit();

                        // The details are read back from the database rather than taken from the
                        // request, so the response reflects exactly what was stored.
                        var savedDetaylar = erp.REPORT_TBL_RAPORHEDEFDETAY
                            .Where(d => d.HEDEF_REF == header.ID)
                            .ToList();

                        var viewModelDetaylar = new List<SatisButcesiDetayViewModel>();

                        foreach (var d in savedDetaylar)
                        {
                            // The stored code is mapped back to a Plasiyer of the same company. If
                            // none matches, plasiyerId is 0 and an empty ID list is passed on.
                            var plasiyer = erp.Plasiyer
                                .FirstOrDefault(p =>
                                    p.SirketKodu == sirketKodu &&
                                    p.Kodu == d.ST_KOD);

                            int plasiyerId = plasiyer?.PlasiyerId ?? 0;

                            var plasiyerIdler = plasiyerId > 0
                                ? new List<int> { plasiyerId }
                                : new List<int>();

                            // Each detail row is computed separately with the header's date range
                            // and HEDEF_TUR. Rows for the same Plasiyer therefore produce
                            // identical values.
                            decimal gerceklesen = HesaplaGerceklesen(
                                erp,
                                sirketKodu,
                                plasiyerIdler,
                                header.TARIH_BAS,
                                header.TARIH_BIT,
                                header.HEDEF_TUR);

                            decimal? oran = null;

                            // A null or zero target leaves the percentage null instead of dividing
                            // by zero. For example, gerceklesen 750 against Hedef 1000 gives
                            // 75.00.
                            if (d.HEDEF.HasValue && d.HEDEF.Value != 0)
                            {
                                oran = Math.Round(gerceklesen / d.HEDEF.Value * 100, 2);
                            }

                            viewModelDetaylar.Add(new SatisButcesiDetayViewModel
                            {
                                Id = d.ID,
                                PlasiyerId = plasiyerId,
                                PlasiyerAdi = plasiyer?.Adi,
                                Hedef = d.HEDEF,
                                PrimOran = d.PRIMORAN,
                                GerceklesenHedef = gerceklesen,
                                GerceklesmeOrani = oran
                            });
                        }

                        // The overall realized figure is the sum of the per-row values, not a
                        // separate query. Duplicated Plasiyer rows are counted once per row.
                        var toplamGerceklesen = viewModelDetaylar.Sum(x => x.GerceklesenHedef);

                        decimal? toplamOran = null;

                        // Same rule as the row percentage: realized 1200 against HEDEF_TOP 1500
                        // gives 80.00, and a zero or null total gives null.
                        if (header.HEDEF_TOP.HasValue && header.HEDEF_TOP.Value != 0)
                        {
                            toplamOran = Math.Round(toplamGerceklesen / header.HEDEF_TOP.Value * 100, 2);
                        }

                        var response = new SatisButcesiViewModel
                        {
                            Id = header.ID,
                            Adi = header.ADI,
                            UrunGrup = header.URUN_GRUP,
                            HedefTur = header.HEDEF_TUR,
                            HedefTop = header.HEDEF_TOP,
                            GerceklesenHedef = toplamGerceklesen,
                            GerceklesmeOrani = toplamOran,
                            Takipte = header.TAKIPTE,
                            ListeDisi = header.LISTE_DISI,
                            AnaHedef = header.ANA_HEDEF,
                            TarihBas = header.TARIH_BAS,
                            TarihBit = header.TARIH_BIT,
                            Detaylar = viewModelDetaylar
                        };

                        return Ok(response);
                    }
                    catch (Exception ex)
                    {
                        // A failed rollback is swallowed so that it cannot replace the original
                        // exception that is logged below.
                        try { transaction.Rollback(); } catch { }

                        // Logging is wrapped separately so that a logging failure cannot escape.
                        // The client always receives the same generic message, whatever the
                        // exception.
                        try
                        {
                            Log.Error(ex, "ButceController PostCreateOrUpdateSatisButcesi Hata");
                        }
                        catch { }

                        return BadRequest("Hata Oluştu!");
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a company's header together with all of its detail rows.
        /// </summary>
        [HttpDelete]
        public IHttpActionResult DeleteSatisButcesi(int id)
        {
            // A non-positive id is rejected before authentication, because such ids are never
            // stored headers.
            if (id <= 0)
            {
                return BadRequest("Id zorunludur.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var erp = authResult.Erp;
                var sirketKodu = authResult.SirketKodu;

                using (var transaction = erp.Database.BeginTransaction())
                {
                    try
                    {
                        // The header is looked up with the company filter first. Details are then
                        // loaded by HEDEF_REF only, since they belong to a header that has already
                        // been checked.
                        var data = erp.REPORT_TBL_RAPORHEDEF
                            .FirstOrDefault(x => x.ID == id && x.SIRKETNO == sirketKodu);

                        if (data == null)
                        {
                            return BadRequest("Satış bütçesi bulunamadı.");
                        }

                        var detaylar = erp.REPORT_TBL_RAPORHEDEFDETAY
                            .Where(d => d.HEDEF_REF == id)
                            .ToList();

                        if (detaylar.Count > 0)
                        {
                            erp.REPORT_TBL_RAPORHEDEFDETAY.RemoveRange(detaylar);
                        }

                        erp.REPORT_TBL_RAPORHEDEF.Remove(data);

                        // A single SaveChanges inside the transaction writes the header and detail
                        // deletions together, so they are persisted together or not at all.
                        erp.SaveChanges();

                        transaction.Commit();

                        return Ok(new { Message = "Satış bütçesi silindi.", Id = id });
                    }
                    catch (Exception ex)
                    {
                        try { transaction.Rollback(); } catch { }

                        try
                        {
                            Log.Error(ex, "ButceController DeleteSatisButcesi Hata");
                        }
                        catch { }

                        return BadRequest("Hata Oluştu!");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the company's product groups, ordered by name with Id as a tie-breaker so equal
        /// names keep a stable order.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetUrunGruplari()
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    // ToList runs the filtered, ordered query first. The view-model mapping then
                    // happens in memory on the loaded entities.
                    var list = authResult.Erp.ST_TABLO_RAPOR_URUNGRUP
                        .Where(x => x.SirketKodu == authResult.SirketKodu)
                        .OrderBy(x => x.grupadi)
                        .ThenBy(x => x.Id)
                        .ToList()
                        .Select(x => new RaporUrunGrupViewModel
                        {
                            Id = x.Id,
                            GrupAdi = x.grupadi,
                            Kriter = x.kriter,
                            GrupTur = x.gruptur,
                            TanimlamaTur = x.tanimlamatur,
                            Deger1 = x.deger1,
                            Deger2 = x.deger2,
                            Cumle = x.cumle,
                            Aciklama = x.aciklama
                        })
                        .ToList();

                    return Ok(list);
                }
                catch (Exception ex)
                {
                    try
                    {
                        Log.Error(ex, "ButceController GetUrunGruplari Hata");
                    }
                    catch { }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Returns one product group. An Id from another company or an unknown Id gives the same
        /// not-found response.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetUrunGrupById(int id)
        {
            if (id <= 0)
            {
                return BadRequest("Id zorunludur.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var data = authResult.Erp.ST_TABLO_RAPOR_URUNGRUP
                        .FirstOrDefault(x => x.Id == id && x.SirketKodu == authResult.SirketKodu);

                    if (data == null)
                    {
                        return BadRequest("Ürün grubu bulunamadı.");
                    }

                    return Ok(new RaporUrunGrupViewModel
                    {
                        Id = data.Id,
                        GrupAdi = data.grupadi,
                        Kriter = data.kriter,
                        GrupTur = data.gruptur,
                        TanimlamaTur = data.tanimlamatur,
                        Deger1 = data.deger1,
                        Deger2 = data.deger2,
                        Cumle = data.cumle,
                        Aciklama = data.aciklama
                    });
                }
                catch (Exception ex)
                {
                    try
                    {
                        Log.Error(ex, "ButceController GetUrunGrupById Hata");
                    }
                    catch { }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Upserts a product group. The trimmed name must be unique within the company, excluding
        /// the record being edited.
        /// </summary>
        [HttpPost]
        public IHttpActionResult PostCreateOrUpdateUrunGrup([FromBody] CreateOrUpdateUrunGrupRequest request)
        {
            if (request == null)
            {
                return BadRequest("İstek verisi boş olamaz.");
            }

            if (string.IsNullOrWhiteSpace(request.GrupAdi))
            {
                return BadRequest("Grup adı zorunludur.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;
                    var sirketKodu = authResult.SirketKodu;
                    var kullanici = authResult.User;

                    bool yeniKayit = request.Id <= 0;
                    string grupAdi = request.GrupAdi.Trim();

                    // The uniqueness check excludes the group's own Id, so saving a group under
                    // its current name passes. For a new record request.Id is zero or negative,
                    // which excludes nothing among stored Ids.
                    var ayniVarMi = erp.ST_TABLO_RAPOR_URUNGRUP
                        .Any(x => x.SirketKodu == sirketKodu
                               && x.grupadi == grupAdi
                               && x.Id != request.Id);

                    if (ayniVarMi)
                    {
                        return BadRequest("Bu grup adı ile kayıtlı başka bir ürün grubu var.");
                    }

                    ST_TABLO_RAPOR_URUNGRUP data;

                    // There is no transaction here. An update of an Id belonging to another
                    // company fails with not found because of the SirketKodu filter.
                    if (yeniKayit)
                    {
                        data = new ST_TABLO_RAPOR_URUNGRUP
                        {
                            SirketKodu = sirketKodu
                        };

                        erp.ST_TABLO_RAPOR_URUNGRUP.Add(data);
                    }
                    else
                    {
                        data = erp.ST_TABLO_RAPOR_URUNGRUP
                            .FirstOrDefault(x => x.Id == request.Id && x.SirketKodu == sirketKodu);

                        if (data == null)
                        {
                            return BadRequest("Ürün grubu bulunamadı.");
                        }
                    }

                    // All descriptive fields are overwritten from the request, including with
                    // nulls. Only grupadi is trimmed.
                    data.grupadi = grupAdi;
                    data.kriter = request.Kriter;
                    data.gruptur = request.GrupTur;
                    data.tanimlamatur = request.TanimlamaTur;
                    data.deger1 = request.Deger1;
                    data.deger2 = request.Deger2;
                    data.cumle = request.Cumle;
                    data.aciklama = request.Aciklama;
                    // SirketKodu is reassigned on both paths, so a saved row always carries the
                    // caller's company code.
                    data.SirketKodu = sirketKodu;

                    // Saving before logging assigns data.Id for new records, and that Id is used
                    // in the log text and the response.
                    erp.SaveChanges();

                    if (yeniKayit)
                    {
                        string back = "Ürün Grubu Ekledi. Grup Adı : " + data.grupadi;
                        string text = string.Format(
                            "Ürün Grubu Ekledi. Grup Adı : {0} Id: {1}",
                            data.grupadi,
                            data.Id);

                        Erp.LogEkle(back, text, 34, 1, data.Id, false, false, true, kullanici, sirketKodu, erp);
                    }
                    else
                    {
                        string back = "Ürün Grubu Değiştirdi. Grup Adı : " + data.grupadi;
                        string text = string.Format(
                            "Ürün Grubu Değiştirdi. Grup Adı : {0} Id: {1}",
                            data.grupadi,
                            data.Id);

                        Erp.LogEkle(back, text, 34, 1, data.Id, false, true, false, kullanici, sirketKodu, erp);
                    }

                    // The response is built from the saved entity, so the caller sees the trimmed
                    // name and the assigned Id.
                    return Ok(new RaporUrunGrupViewModel
                    {
                        Id = data.Id,
                        GrupAdi = data.grupadi,
                        Kriter = data.kriter,
                        GrupTur = data.gruptur,
                        TanimlamaTur = data.tanimlamatur,
                        Deger1 = data.deger1,
                        Deger2 = data.deger2,
                        Cumle = data.cumle,
                        Aciklama = data.aciklama
                    });
                }
                catch (Exception ex)
                {
                    try
                    {
                        Log.Error(ex, "ButceController PostCreateOrUpdateUrunGrup Hata");
                    }
                    catch { }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }

        /// <summary>
        /// Deletes a product group by Id within the caller's company, in a single SaveChanges.
        /// </summary>
        [HttpDelete]
        public IHttpActionResult DeleteUrunGrup(int id)
        {
            if (id <= 0)
            {
                return BadRequest("Id zorunludur.");
            }

            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);

            if (!authResult.IsSuccess)
            {
                return AuthenticationHelper.ToAuthErrorResponse(authResult);
            }

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                try
                {
                    var erp = authResult.Erp;

                    // The company filter means an Id from another company cannot be deleted; it is
                    // reported as not found.
                    var data = erp.ST_TABLO_RAPOR_URUNGRUP
                        .FirstOrDefault(x => x.Id == id && x.SirketKodu == authResult.SirketKodu);

                    if (data == null)
                    {
                        return BadRequest("Ürün grubu bulunamadı.");
                    }

                    erp.ST_TABLO_RAPOR_URUNGRUP.Remove(data);
                    erp.SaveChanges();

                    return Ok(new { Message = "Ürün grubu silindi.", Id = id });
                }
                catch (Exception ex)
                {
                    try
                    {
                        Log.Error(ex, "ButceController DeleteUrunGrup Hata");
                    }
                    catch { }

                    return BadRequest("Hata Oluştu!");
                }
            }
        }
    }
}
