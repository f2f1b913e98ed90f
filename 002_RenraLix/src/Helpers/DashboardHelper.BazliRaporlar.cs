/*
 * Builds dashboard sales or purchase reports for a company and date range, broken down by material
 * category, plasiyer, cari, material or cari city, plus monthly net totals. Each public method
 * loads the period's detail rows through DonemDetaySatirlariGetir and, for the breakdowns, loads a
 * per-company lookup table into memory. It then groups the rows whose Turu is in SatisTurleri or
 * AlisTurleri. Amounts are multiplied by GirisCikisKodu, negated for sales, summed per group and
 * reported as magnitudes. Rows whose key has no match in the lookup are labelled "DİĞER".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;
using RenraLix.Models.Invoice;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// ToList runs before GroupBy, so Trim and ToUpper run in memory. Codes that differ only in
        /// case or surrounding spaces share one key. Taking the first row of each group keeps
        /// ToDictionary from throwing on duplicates.
        /// </summary>
        private static Dictionary<string, MalzemeKategorileri> KategoriSozlukGetir(Erp_EntitiyEntities erp, string sirketKodu)
        {
            return erp.MalzemeKategorileri
                .Where(k => k.SirketKodu == sirketKodu && k.Kategorikodu != null)
                .ToList()
                .GroupBy(k => k.Kategorikodu.Trim().ToUpper())
                .ToDictionary(g => g.Key, g => g.First());
        }

        private static string KategoriAnahtarNormalizasyon(string kod)
        {
            // Puts a row's code into the same trimmed, uppercase form as the dictionary keys. For
            // example, " ab " becomes "AB", and null, empty or blank input becomes "DİĞER".
            var k = (kod ?? "").Trim().ToUpper();
            return string.IsNullOrWhiteSpace(k) ? "DİĞER" : k;
        }

        private static List<DashboardRaporViewModel> KategoriRaporuSatirlardan(
            List<DonemDetaySatir> satirlar,
            Dictionary<string, MalzemeKategorileri> kategoriSozluk,
            bool satis)
        {
            var turler = satis ? SatisTurleri : AlisTurleri;

            var gruplar = satirlar
                .Where(s => turler.Contains(s.Turu))
                .GroupBy(s => KategoriAnahtarNormalizasyon(s.Kategorikodu))
                .Select(g => new
                {
                    Anahtar = g.Key,
                    Net = g.Sum(x => satis ? x.Net * x.GirisCikisKodu * -1 : x.Net * x.GirisCikisKodu),
                    Kdv = g.Sum(x => satis ? x.Kdv * x.GirisCikisKodu * -1 : x.Kdv * x.GirisCikisKodu),
                    Genel = g.Sum(x => satis ? x.GenelTutar * x.GirisCikisKodu * -1 : x.GenelTutar * x.GirisCikisKodu)
                })
                .OrderByDescending(x => Math.Abs(x.Net))
                .ToList();

            var sonuc = new List<DashboardRaporViewModel>();
            foreach (var g in gruplar)
            {
                // kategori stays null when the key is "DİĞER" or has no category record. Kod and
                // Ad then both fall back to "DİĞER".
                kategoriSozluk.TryGetValue(g.Anahtar, out var kategori);
                sonuc.Add(new DashboardRaporViewModel
                {
                    Kod = kategori?.Kategorikodu ?? "DİĞER",
                    Ad = kategori?.Adi ?? "DİĞER",
                    Net = Math.Abs(g.Net),
                    Kdv = Math.Abs(g.Kdv),
                    Genel = Math.Abs(g.Genel)
                });
            }

            return sonuc;
        }

        public static List<DashboardRaporViewModel> KategoriBazliRaporGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis, bool satis)
        {
            // The detail rows and the category dictionary are both loaded in full before grouping.
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            var kategoriSozluk = KategoriSozlukGetir(erp, sirketKodu);
            return KategoriRaporuSatirlardan(satirlar, kategoriSozluk, satis);
        }

        public static List<AylikNetToplamDto> AylikSatisAlisRaporuGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis)
        {
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            return AylikSatisAlisSatirlardan(satirlar);
        }

        /// <summary>
        /// Shared by the plasiyer, cari and material reports. anahtarGetir picks an int key from
        /// each row, and kodGetir and adGetir turn that key into the displayed code and name.
        /// </summary>
        private static List<DashboardRaporViewModel> SatisAlisKirilimGrupla(
            List<DonemDetaySatir> satirlar,
            bool satis,
            Func<DonemDetaySatir, int> anahtarGetir,
            Func<int, string> kodGetir,
            Func<int, string> adGetir)
        {
            var turler = satis ? SatisTurleri : AlisTurleri;
            var sonuc = new List<DashboardRaporViewModel>();

            var gruplar = satirlar
                .Where(s => turler.Contains(s.Turu))
                .GroupBy(anahtarGetir);

            foreach (var g in gruplar)
            {
                decimal net = 0, kdv = 0, genel = 0;
                foreach (var s in g)
                {
                    // Same sign rule as the category report: GirisCikisKodu is negated for sales
                    // and used as is for purchases.
                    var carpan = satis ? s.GirisCikisKodu * -1 : s.GirisCikisKodu;
                    net += s.Net * carpan;
                    kdv += s.Kdv * carpan;
                    genel += s.GenelTutar * carpan;
                }
                sonuc.Add(new DashboardRaporViewModel
                {
                    Kod = kodGetir(g.Key),
                    Ad = adGetir(g.Key),
                    Net = Math.Abs(net),
                    Kdv = Math.Abs(kdv),
                    Genel = Math.Abs(genel)
                });
            }

            // Sorted by Kod, unlike the category report, which is sorted by size.
            return sonuc.OrderBy(x => x.Kod).ToList();
        }

        public static List<DashboardRaporViewModel> PlasiyerBazliRaporGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis, bool satis)
        {
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            // Grouping by PlasiyerId and keeping the first row stops a duplicate id from making
            // ToDictionary throw.
            var sozluk = erp.Plasiyer
                .Where(p => p.SirketKodu == sirketKodu)
                .ToList()
                .GroupBy(p => p.PlasiyerId)
                .ToDictionary(g => g.Key, g => g.First());

            return SatisAlisKirilimGrupla(satirlar, satis,
                s => s.PlasiyerId ?? 0,
                k => sozluk.ContainsKey(k) ? sozluk[k].Kodu : "DİĞER",
                k => sozluk.ContainsKey(k) ? sozluk[k].Adi : "DİĞER");
        }

        public static List<DashboardRaporViewModel> CariBazliRaporGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis, bool satis)
        {
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            // Same lookup pattern as above, keyed by CariId. Rows with a null CariId use key 0.
            var sozluk = erp.Cariler
                .Where(c => c.SirketKodu == sirketKodu)
                .ToList()
                .GroupBy(c => c.CariId)
                .ToDictionary(g => g.Key, g => g.First());

            return SatisAlisKirilimGrupla(satirlar, satis,
                s => s.CariId ?? 0,
                k => sozluk.ContainsKey(k) ? sozluk[k].Kodu : "DİĞER",
                k => sozluk.ContainsKey(k) ? sozluk[k].Adi : "DİĞER");
        }

        public static List<DashboardRaporViewModel> MalzemeBazliRaporGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis, bool satis)
        {
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            // Same lookup pattern, keyed by MalzemeId. Rows with a null MalzemeId use key 0.
            var sozluk = erp.Malzemeler
                .Where(m => m.SirketKodu == sirketKodu)
                .ToList()
                .GroupBy(m => m.MalzemeId)
                .ToDictionary(g => g.Key, g => g.First());

            return SatisAlisKirilimGrupla(satirlar, satis,
                s => s.MalzemeId ?? 0,
                k => sozluk.ContainsKey(k) ? sozluk[k].Kodu : "DİĞER",
                k => sozluk.ContainsKey(k) ? sozluk[k].Adi : "DİĞER");
        }

        public static List<DashboardRaporViewModel> CariIlBazliRaporGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis, bool satis)
        {
            var satirlar = DonemDetaySatirlariGetir(erp, sirketKodu, baslangic, bitis);
            // Only CariId and Il are projected before ToList, so just those two columns are
            // loaded. The first city wins for a duplicate CariId.
            var ilSozluk = erp.Cariler
                .Where(c => c.SirketKodu == sirketKodu)
                .Select(c => new { c.CariId, c.Il })
                .ToList()
                .GroupBy(c => c.CariId)
                .ToDictionary(g => g.Key, g => g.First().Il);

            var turler = satis ? SatisTurleri : AlisTurleri;
            var sonuc = new List<DashboardRaporViewModel>();

            var gruplar = satirlar
                .Where(s => turler.Contains(s.Turu))
                .GroupBy(x => x.CariId.HasValue && ilSozluk.TryGetValue(x.CariId.Value, out var il) && !string.IsNullOrWhiteSpace(il)
                    ? il.ToUpper().Trim()
                    : "DİĞER");

            foreach (var g in gruplar)
            {
                decimal net = 0, kdv = 0, genel = 0;
                foreach (var s in g)
                {
                    var carpan = satis ? s.GirisCikisKodu * -1 : s.GirisCikisKodu;
                    net += s.Net * carpan;
                    kdv += s.Kdv * carpan;
                    genel += s.GenelTutar * carpan;
                }
                sonuc.Add(new DashboardRaporViewModel
                {
                    Kod = "",
                    Ad = g.Key,
                    Net = Math.Abs(net),
                    Kdv = Math.Abs(kdv),
                    Genel = Math.Abs(genel)
                });
            }

            return sonuc.OrderBy(x => x.Ad).ToList();
        }

        /// <summary>
        /// Unlike the breakdowns, monthly totals keep their sign, so months with net returns come
        /// out negative. Rows are grouped and sorted by year and month.
        /// </summary>
        private static List<AylikNetToplamDto> AylikSatisAlisSatirlardan(List<DonemDetaySatir> satirlar)
        {
            // All rows are grouped by year and month before any type filter. Each total column
            // applies its own type filter, so a month with none of those types still yields a row
            // with zeros. The year feeds only AyAdi and the ordering.
            return satirlar
                .GroupBy(s => new { s.Yil, s.Ay })
                .OrderBy(g => g.Key.Yil)
                .ThenBy(g => g.Key.Ay)
                .Select(g => new AylikNetToplamDto
                {
                    Ay = g.Key.Ay,
                    AyAdi = TurkceAyAdiGetir(g.Key.Yil, g.Key.Ay, false),
                    ToplamNetAlis = g.Where(x => AlisTurleri.Contains(x.Turu)).Sum(x => x.Net * x.GirisCikisKodu),
                    ToplamNetSatis = g.Where(x => SatisTurleri.Contains(x.Turu)).Sum(x => x.Net * x.GirisCikisKodu * -1)
                })
                .ToList();
        }
    }
}
