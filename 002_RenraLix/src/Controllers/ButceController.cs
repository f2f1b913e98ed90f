/*
 * Serves two read-only endpoints for sales budget targets, each paired with an achieved figure and
 * an achievement percentage. Both endpoints authenticate, load the company's target headers or a
 * single header, and pull the company's document lines into memory once as BelgeDetayOzetDto rows.
 * That set is handed to HesaplaGerceklesen together with sales-person ids, the header's date range
 * and target type. The list endpoint computes one figure per header. The by-id endpoint computes
 * one figure per detail row and sums them for the header.
 */
using ErpEntityLibrary;
using RenraLix.Helpers;
using RenraLix.Models.Butce;
using Serilog;
using Log = Serilog.Log;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class ButceController : ApiController
    {
        [HttpGet]
        public IHttpActionResult GetSatisButceleri()
        {
            // Both database contexts come from the auth result and are disposed together when the
            // request ends, including on the error path.
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);
            using (auth.ErpSistem) { using (auth.Erp) {
                try
                {
                    var baglanti = auth.Erp;
                    var sirketKodu = auth.SirketKodu;

                    // Only headers for the caller's company are returned, newest (highest ID)
                    // first.
                    var headers = baglanti.REPORT_TBL_RAPORHEDEF
                        .Where(x => x.SIRKETNO == sirketKodu)
                        .OrderByDescending(x => x.ID)
                        .ToList();

                    // Every document line of the company is loaded once and reused for every
                    // header, so the per-header calculation runs in memory instead of issuing one
                    // document query per header. Null amounts become 0, so later sums never see
                    // null.
                    var buDetaylar = baglanti.BelgeDetaylari
                        .Where(d => d.SirketKodu == sirketKodu)
                        .Select(d => new BelgeDetayOzetDto
                        {
                            PlasiyerId = d.PlasiyerId,
                            Turu = d.Turu,
                            Tarih = d.Tarih,
                            GirisCikisKodu = d.GirisCikisKodu,
                            Net = d.Net ?? 0,
                            Brut = d.Brut ?? 0,
                            AnaMiktari = d.AnaMiktari ?? 0
                        }).ToList();

                    var list = new List<SatisButcesiListeViewModel>();
                    foreach (var h in headers)
                    {
                        // Each header runs its own query that maps its detail rows' ST_KOD codes
                        // to sales-person ids within the company. Rows with a null or empty code,
                        // or no matching sales person, drop out. Distinct keeps a person listed on
                        // several rows to one id.
                        var plasiyerIdList = baglanti.REPORT_TBL_RAPORHEDEFDETAY
                            .Join(baglanti.Plasiyer, d => d.ST_KOD, p => p.Kodu, (d, p) => new { d, p })
                            .Where(x => x.d.HEDEF_REF == h.ID && x.p.SirketKodu == sirketKodu
                                && x.d.ST_KOD != null && x.d.ST_KOD != "")
                            .Select(x => x.p.PlasiyerId)
                            .Distinct()
                            .ToList();

                        decimal gerceklesen = HesaplaGerceklesen(buDetaylar, plasiyerIdList, h.TARIH_BAS, h.TARIH_BIT, h.HEDEF_TUR);
                        // The percentage stays null when the target is missing or zero, which
                        // avoids a decimal divide-by-zero. Example: achieved 750 against a target
                        // of 1000 gives 75.00.
                        decimal? oran = null;
                        if (h.HEDEF_TOP.HasValue && h.HEDEF_TOP.Value != 0)
                            oran = Math.Round((gerceklesen / h.HEDEF_TOP.Value) * 100, 2);

                        list.Add(new SatisButcesiListeViewModel
                        {
                            Id = h.ID,
                            Adi = h.ADI,
                            UrunGrup = h.URUN_GRUP,
                            HedefTur = h.HEDEF_TUR,
                            HedefTop = h.HEDEF_TOP,
                            GerceklesenHedef = gerceklesen,
                            GerceklesmeOrani = oran,
                            Takipte = h.TAKIPTE,
                            ListeDisi = h.LISTE_DISI,
                            AnaHedef = h.ANA_HEDEF,
                            TarihBas = h.TARIH_BAS,
                            TarihBit = h.TARIH_BIT
                        });
                    }
                    return Ok(list);
                }
                catch (Exception ex)
                {
                    // A failure inside logging is swallowed so the caller still gets the generic
                    // 400 response.
                    try { Log.Error(ex, "ButceController GetSatisButceleri Hata"); }
                    catch { }
                    return BadRequest("Hata Oluştu!");
                }
            } }
        }

        [HttpGet]
        public IHttpActionResult GetSatisButcesiById(int id)
        {
            // Invalid ids are rejected before any authentication or database setup.
            if (id <= 0) return BadRequest("Id zorunludur.");
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(auth);
            using (auth.ErpSistem) { using (auth.Erp) {
                try
                {
                    var baglanti = auth.Erp;
                    var sirketKodu = auth.SirketKodu;

                    // The company filter means an id that belongs to another company reads as not
                    // found, and that case returns 400.
                    var h = baglanti.REPORT_TBL_RAPORHEDEF.FirstOrDefault(x => x.ID == id && x.SIRKETNO == sirketKodu);
                    if (h == null) return BadRequest("Satış bütçesi bulunamadı.");

                    // Detail rows are filtered only by header reference, which is enough because
                    // the header was already checked against the company.
                    var detaylar = baglanti.REPORT_TBL_RAPORHEDEFDETAY.Where(d => d.HEDEF_REF == id).ToList();

                    var buDetaylar = baglanti.BelgeDetaylari
                        .Where(d => d.SirketKodu == sirketKodu)
                        .Select(d => new BelgeDetayOzetDto
                        {
                            PlasiyerId = d.PlasiyerId,
                            Turu = d.Turu,
                            Tarih = d.Tarih,
                            GirisCikisKodu = d.GirisCikisKodu,
                            Net = d.Net ?? 0,
                            Brut = d.Brut ?? 0,
                            AnaMiktari = d.AnaMiktari ?? 0
                        }).ToList();

                    var detayList = new List<SatisButcesiDetayViewModel>();
                    foreach (var d in detaylar)
                    {
                        // One sales-person lookup runs per detail row. A missing match or a
                        // non-positive id yields an empty id list rather than skipping the row.
                        var plasiyer = baglanti.Plasiyer.FirstOrDefault(p => p.SirketKodu == sirketKodu && p.Kodu == d.ST_KOD);
                        var plasiyerIdList = (plasiyer == null || plasiyer.PlasiyerId <= 0)
                            ? new List<int>() : new List<int> { plasiyer.PlasiyerId };
                        decimal gerceklesen = HesaplaGerceklesen(buDetaylar, plasiyerIdList, h.TARIH_BAS, h.TARIH_BIT, h.HEDEF_TUR);
                        decimal? oran = null;
                        if (d.HEDEF.HasValue && d.HEDEF.Value != 0)
                            oran = Math.Round((gerceklesen / d.HEDEF.Value) * 100, 2);
                        // PlasiyerId falls back to 0 and PlasiyerAdi to null when no sales person
                        // matched.
                        detayList.Add(new SatisButcesiDetayViewModel
                        {
                            Id = d.ID,
                            PlasiyerId = plasiyer?.PlasiyerId ?? 0,
                            PlasiyerAdi = plasiyer?.Adi,
                            Hedef = d.HEDEF,
                            PrimOran = d.PRIMORAN,
                            GerceklesenHedef = gerceklesen,
                            GerceklesmeOrani = oran
                        });
                    }

                    // The header total is the sum of the per-row figures, so a sales person on two
                    // rows is counted twice here. The list endpoint counts that person once, so
                    // the two totals can differ for the same header.
                    decimal toplamGerceklesen = detayList.Sum(x => x.GerceklesenHedef);
                    decimal? toplamOran = null;
                    // The overall percentage is measured against HEDEF_TOP, not against the sum of
                    // the row targets.
                    if (h.HEDEF_TOP.HasValue && h.HEDEF_TOP.Value != 0)
                        toplamOran = Math.Round((toplamGerceklesen / h.HEDEF_TOP.Value) * 100, 2);

                    return Ok(new SatisButcesiViewModel
                    {
                        Id = h.ID,
                        Adi = h.ADI,
                        UrunGrup = h.URUN_GRUP,
                        HedefTur = h.HEDEF_TUR,
                        HedefTop = h.HEDEF_TOP,
                        GerceklesenHedef = toplamGerceklesen,
                        GerceklesmeOrani = toplamOran,
                        Takipte = h.TAKIPTE,
                        ListeDisi = h.LISTE_DISI,
                        AnaHedef = h.ANA_HEDEF,
                        TarihBas = h.TARIH_BAS,
                        TarihBit = h.TARIH_BIT,
                        Detaylar = detayList
                    });
                }
                catch (Exception ex)
                {
                    // Same swallowed-logging pattern as the list endpoint, followed by the same
                    // generic 400.
                    try { Log.Error(ex, "ButceController GetSatisButcesiById Hata"); }
                    catch { }
                    return BadRequest("Hata Oluştu!");
                }
            } }
        }
    }
}
