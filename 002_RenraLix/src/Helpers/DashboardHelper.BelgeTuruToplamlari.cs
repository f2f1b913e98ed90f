/*
 * Builds per-document-type totals of net, VAT and grand amounts for one company from the document
 * detail rows, optionally limited to a date range. The database query filters the rows and sums
 * them per type and currency, weighting each row by its entry/exit code. In memory, the grouped
 * rows are then split by type and accumulated for each requested type. Each type also gets a
 * per-currency breakdown.
 */
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Returns exactly one entry per element of turler, ordered by type. A type with no
        /// matching rows still appears, with zero totals and an empty breakdown, and duplicate
        /// types yield duplicate entries.
        /// </summary>
        private static List<BelgeTuruToplamViewModel> BelgeTuruneGoreToplamlarSql(
    Erp_EntitiyEntities erp,
    string sirketKodu,
    int[] turler,
    DateTime baslangic,
    DateTime bitis,
    bool tumZamanlar)
        {
            // Rows whose GirisCikisKodu is 0 are excluded, and a null type is matched as 0.
            var tmp = erp.BelgeDetaylari
                .Where(d =>
                    d.SirketKodu == sirketKodu &&
                    d.GirisCikisKodu != 0 &&
                    turler.Contains(d.Turu ?? 0));

            // When tumZamanlar is true the date arguments are ignored; otherwise both bounds are
            // inclusive.
            if (!tumZamanlar)
                tmp = tmp.Where(d => d.Tarih >= baslangic && d.Tarih <= bitis);

            // Multiplying by GirisCikisKodu lets rows with opposite codes cancel, so codes 1 and
            // -1 on 100 each sum to 0. A null currency groups as 1 and a null rate averages as 1.
            var rows = tmp
                .GroupBy(d => new { Turu = (int)(d.Turu ?? 0), DovizTuru = (int)(d.DovizTuru ?? 1) })
                .Select(g => new
                {
                    g.Key.Turu,
                    g.Key.DovizTuru,
                    NetCarpan = g.Sum(x => (decimal?)((x.Net ?? 0m) * ((decimal)(x.GirisCikisKodu ?? 0)))) ?? 0m,
                    KdvCarpan = g.Sum(x => (decimal?)((x.Kdv ?? 0m) * ((decimal)(x.GirisCikisKodu ?? 0)))) ?? 0m,
                    GenelCarpan = g.Sum(x => (decimal?)((x.GenelTutar ?? 0m) * ((decimal)(x.GirisCikisKodu ?? 0)))) ?? 0m,
                    OrtKur = g.Average(x => (decimal?)(x.DovizKuru ?? 1m)) ?? 1m
                })
                .ToList();

            // Indexes the materialized groups by type so each requested type can find all of its
            // currency rows.
            var hamByTur = rows.GroupBy(s => s.Turu)
                               .ToDictionary(g => g.Key, g => g.ToList());

            return turler
                .Select(tur =>
                {
                    decimal net = default(decimal);
                    decimal kdv = default(decimal);
                    decimal genel = default(decimal);
                    DashboardDovizKirilimViewModel kirilim = new DashboardDovizKirilimViewModel();
                    bool satisYonlu = DashboardHelper.SatisYonluBelgeMi(tur);
                    if (hamByTur.ContainsKey(tur))
                    {
                        foreach (var item in hamByTur[tur])
                        {
                            // Sales-direction types are negated, and this signed netTutar is what
                            // feeds the currency breakdown.
                            decimal netTutar = (satisYonlu ? (item.NetCarpan * decimal.MinusOne) : item.NetCarpan);
                            decimal kdvTutar = (satisYonlu ? (item.KdvCarpan * decimal.MinusOne) : item.KdvCarpan);
                            decimal genelTutar = (satisYonlu ? (item.GenelCarpan * decimal.MinusOne) : item.GenelCarpan);
                            net += netTutar;
                            kdv += kdvTutar;
                            genel += genelTutar;
                            // A zero or negative average rate falls back to 1 before conversion.
                            decimal kur = ((item.OrtKur > decimal.Zero) ? item.OrtKur : decimal.One);
                            DashboardHelper.BelgeDovizKirilimEkle(kirilim, item.DovizTuru, DashboardHelper.DovizTutarHesapla(netTutar, item.DovizTuru, kur), netTutar);
                        }
                    }
                    string belgeTuruAdi = DashboardHelper.BelgeTuruAdiGetir(tur);
                    // The totals are reported as absolute values, so their sign is not kept here.
                    return new BelgeTuruToplamViewModel
                    {
                        BelgeTuru = tur,
                        BelgeTuruAdi = belgeTuruAdi,
                        BelgeTuruText = tur + "-" + belgeTuruAdi,
                        Net = Math.Abs(net),
                        Kdv = Math.Abs(kdv),
                        Genel = Math.Abs(genel),
                        Tutarlar = kirilim
                    };
                })
                .OrderBy(x => x.BelgeTuru)
                .ToList();
        }
    }
}
