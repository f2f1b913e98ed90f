/*
 * Builds a per-category purchase or sales summary for one company. Document lines are filtered by
 * type and, optionally, by date, then joined to their materials and summed per raw category code
 * in the database. The sums are then regrouped in memory so that codes differing only in case or
 * spacing merge. Each group is matched to its category name and the list is sorted by net amount.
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
        private static List<DashboardRaporViewModel> KategoriRaporuOlustur(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            DateTime baslangic,
            DateTime bitis,
            bool satis,
            bool tumZamanlar)
        {
            // satis decides which set of document types counts toward the report.
            var turler = satis ? SatisTurleri : AlisTurleri;

            // Lines whose GirisCikisKodu is 0 are dropped. A null Turu is treated as 0.
            var query = erp.BelgeDetaylari
             .Where(d => d.SirketKodu == sirketKodu
                && d.GirisCikisKodu != 0
                && turler.Contains(d.Turu ?? 0));

            if (!tumZamanlar)
            {
                // Both bounds are inclusive.
                query = query.Where(d =>
                    d.Tarih >= baslangic &&
                    d.Tarih <= bitis);
            }

            // Categories are loaded once so that each group below can look up its name without
            // another query.
            var malzemeKategorileri = erp.MalzemeKategorileri
                .Where(k => k.SirketKodu == sirketKodu)
                .ToList();

            // Each amount is multiplied by GirisCikisKodu and negated for sales, so Net 100 with
            // code -1 adds +100 to a sales report. The decimal? cast with ?? 0 gives 0 when a
            // group's values are empty.
            var detaylar = query
                .Join(erp.Malzemeler,
                    detay => detay.MalzemeId,
                    m => m.MalzemeId,
                    (detay, m) => new { detay, m })
                .Where(x => x.m.SirketKodu == sirketKodu)
                .GroupBy(x => x.m.Kategorikodu, x => x.detay)
                .Select(g => new
                {
                    Kategorikodu = g.Key,
                    Net = g.Sum(x => satis ?
                        (decimal?)((x.Net ?? 0) * (x.GirisCikisKodu ?? 0) * -1) :
                        (decimal?)((x.Net ?? 0) * (x.GirisCikisKodu ?? 0))) ?? 0,
                    Kdv = g.Sum(x => satis ?
                        (decimal?)((x.Kdv ?? 0) * (x.GirisCikisKodu ?? 0) * -1) :
                        (decimal?)((x.Kdv ?? 0) * (x.GirisCikisKodu ?? 0))) ?? 0,
                    Genel = g.Sum(x => satis ?
                        (decimal?)((x.GenelTutar ?? 0) * (x.GirisCikisKodu ?? 0) * -1) :
                        (decimal?)((x.GenelTutar ?? 0) * (x.GirisCikisKodu ?? 0))) ?? 0
                })
                .ToList();

            // Null or blank codes all fall into the "DİĞER" group.
            var gruplanmis = detaylar
                .Select(x => new
                {
                    Kategorikodu = (x.Kategorikodu ?? "").Trim().ToUpper(),
                    x.Net,
                    x.Kdv,
                    x.Genel
                })
                .GroupBy(x => string.IsNullOrWhiteSpace(x.Kategorikodu) ? "DİĞER" : x.Kategorikodu)
                .Select(g =>
                {
                    // The match uses the same trim and upper-case normalization; with no match,
                    // both Kod and Ad become "DİĞER".
                    var kategori = malzemeKategorileri.FirstOrDefault(k =>
                        k.Kategorikodu != null &&
                        k.Kategorikodu.ToUpper().Trim() == g.Key);

                    // Math.Abs is applied after summing, so a category with net returns still
                    // shows a positive total.
                    return new DashboardRaporViewModel
                    {
                        Kod = kategori?.Kategorikodu ?? "DİĞER",
                        Ad = kategori?.Adi ?? "DİĞER",
                        Net = Math.Abs(g.Sum(x => x.Net)),
                        Kdv = Math.Abs(g.Sum(x => x.Kdv)),
                        Genel = Math.Abs(g.Sum(x => x.Genel))
                    };
                })
                .OrderByDescending(x => x.Net)
                .ToList();

            return gruplanmis;
        }
    }
}
