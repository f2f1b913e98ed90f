/*
 * Builds period-mode dashboard totals from document detail rows, either in memory from
 * DonemDetaySatir lists or, in NetToplamSql, as a database query. A row's amount is signed by
 * multiplying it with GirisCikisKodu. For sales-direction types (SatisTurleri or type 10) that
 * sign is flipped again. Per-type and currency totals pass each amount through DovizTutarHesapla
 * into BelgeDovizKirilimEkle, which accumulates the currency breakdown. Monthly income and expense
 * totals instead sum raw Net for types 9 and 4.
 */
using Newtonsoft.Json;
using RenraLix.Models.Dashboard;
using RenraLix.Models.Invoice;
using System;
using System.Collections.Generic;
using System.Linq;
using ErpEntityLibrary;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Donem modu toplamlari BelgeDetaylari satirlarindan. Hizmet turleri: 4 gider, 9 gelir.
        /// </summary>
        private static List<AylikHizmetToplamDto> GelirGiderSatirlardan(List<DonemDetaySatir> satirlar)
        {
            // Only months with at least one type 4 or 9 row appear. Net is summed without
            // GirisCikisKodu, so every row adds to the total whatever its direction code.
            return satirlar
                .Where(s => s.Turu == 4 || s.Turu == 9)
                .GroupBy(s => new { s.Yil, s.Ay })
                .OrderBy(g => g.Key.Yil)
                .ThenBy(g => g.Key.Ay)
                .Select(g => new AylikHizmetToplamDto
                {
                    Ay = g.Key.Ay,
                    AyAdi = TurkceAyAdiGetir(g.Key.Yil, g.Key.Ay, false),
                    ToplamNetGelir = g.Where(x => x.Turu == 9).Sum(x => x.Net),
                    ToplamNetGider = g.Where(x => x.Turu == 4).Sum(x => x.Net)
                })
                .ToList();
        }

        private static bool SatisYonluBelgeMi(int turu)
        {
            // Type 10 counts as sales-direction in addition to the SatisTurleri set.
            return SatisTurleri.Contains(turu) || turu == 10;
        }

        private static decimal IsaretliTlNet(DonemDetaySatir s)
        {
            if (SatisYonluBelgeMi(s.Turu))
            {
                // Example: a sales row with Net 100 and GirisCikisKodu -1 gives 100 * -1 * -1 =
                // 100, the same sign as a purchase row with code 1.
                return s.Net * s.GirisCikisKodu * -1m;
            }
            return s.Net * s.GirisCikisKodu;
        }

        private static decimal IsaretliTlKdv(DonemDetaySatir s)
        {
            if (SatisYonluBelgeMi(s.Turu))
            {
                return s.Kdv * s.GirisCikisKodu * -1m;
            }
            return s.Kdv * s.GirisCikisKodu;
        }

        private static decimal IsaretliTlGenel(DonemDetaySatir s)
        {
            if (SatisYonluBelgeMi(s.Turu))
            {
                return s.GenelTutar * s.GirisCikisKodu * -1m;
            }
            return s.GenelTutar * s.GirisCikisKodu;
        }

        private static decimal NetToplamSatirlardan(List<DonemDetaySatir> satirlar, int[] turler, bool satisYon)
        {
            decimal t = 0m;
            // Unlike IsaretliTlNet, the direction comes from the caller's satisYon flag and
            // applies to every matching row alike.
            foreach (var s in satirlar.Where(x => turler.Contains(x.Turu)))
            {
                if (satisYon)
                {
                    t += s.Net * s.GirisCikisKodu * -1m;
                }
                else
                {
                    t += s.Net * s.GirisCikisKodu;
                }
            }
            return t;
        }

        /// <summary>Donem modu: belge turu bazinda satir net/kdv/genel (isaretli).</summary>
        private static List<BelgeTuruToplamViewModel> BelgeTuruneGoreToplamlarSatirlardan(List<DonemDetaySatir> satirlar, int[] turler)
        {
            // Grouping once into a dictionary avoids rescanning all rows for each requested type.
            var gruplar = satirlar
                .Where(s => turler.Contains(s.Turu))
                .GroupBy(s => s.Turu)
                .ToDictionary(g => g.Key, g => g.ToList());

            // Each entry of turler yields a result, so a type with no rows still appears with
            // zeros, and a value repeated in turler appears twice.
            return turler
                .Select(tur =>
                {
                    decimal net = 0m, kdv = 0m, genel = 0m;
                    var kirilim = new DashboardDovizKirilimViewModel();

                    if (gruplar.TryGetValue(tur, out var g))
                    {
                        foreach (var s in g)
                        {
                            var netIsaretli = IsaretliTlNet(s);
                            net += netIsaretli;
                            kdv += IsaretliTlKdv(s);
                            genel += IsaretliTlGenel(s);

                            // The currency amount is derived from the signed TL net, so the
                            // breakdown carries the same sign as net.
                            var dovizTutari = DovizTutarHesapla(netIsaretli, s.DovizTuru, s.DovizKuru);
                            BelgeDovizKirilimEkle(kirilim, s.DovizTuru, dovizTutari, netIsaretli);
                        }
                    }

                    var belgeAdi = BelgeTuruAdiGetir(tur);

                    // Absolute values are taken only after summing, so opposite-signed rows of one
                    // type cancel before the result is made positive.
                    return new BelgeTuruToplamViewModel
                    {
                        BelgeTuru = tur,
                        BelgeTuruAdi = belgeAdi,
                        BelgeTuruText = tur + "-" + belgeAdi,
                        Net = Math.Abs(net),
                        Kdv = Math.Abs(kdv),
                        Genel = Math.Abs(genel),
                        Tutarlar = kirilim
                    };
                })
                .OrderBy(x => x.BelgeTuru)
                .ToList();
        }

        /// <summary>
        /// TL tutarin orijinal dovizdeki karsiligi; TL karsiligi / kur orani.
        /// </summary>
        private static decimal DovizTutarHesapla(decimal tlTutar, int dovizTuru, decimal dovizKuru)
        {
            // Currency codes 1 or below return the TL amount unchanged.
            if (dovizTuru <= 1)
            {
                return tlTutar;
            }

            // A non-positive rate falls back to 1, avoiding division by zero. For example, 3000 TL
            // at rate 30 gives 100, and at rate 0 stays 3000.
            var kuru = dovizKuru > 0 ? dovizKuru : 1m;
            return tlTutar / kuru;
        }

        /// <summary>
        /// Belirli belge turleri icin toplam doviz kirilimi (TRY/USD/EUR dogalarindan orijinal doviz tutari).
        /// <paramref name="turler"/>: aktif islem turu (satis/alis).
        /// </summary>
        private static DashboardDovizKirilimViewModel BelgeTuruneGoreToplamlarDovizKirilimlariSatirlardan(List<DonemDetaySatir> satirlar, int[] turler)
        {
            var kirilim = new DashboardDovizKirilimViewModel();

            // Rows with GirisCikisKodu 0 are skipped. Amounts are signed by GirisCikisKodu alone,
            // with no sales flip.
            foreach (var s in satirlar.Where(x => turler.Contains(x.Turu) && x.GirisCikisKodu != 0))
            {
                var tlTutar = s.Net * s.GirisCikisKodu;
                var dovizTutari = DovizTutarHesapla(tlTutar, s.DovizTuru, s.DovizKuru);
                BelgeDovizKirilimEkle(kirilim, s.DovizTuru, dovizTutari, tlTutar);
            }

            // Absolute values come after accumulation, so rows with opposite codes offset each
            // other first.
            kirilim.Try = Math.Abs(kirilim.Try);
            kirilim.Usd = Math.Abs(kirilim.Usd);
            kirilim.Eur = Math.Abs(kirilim.Eur);
            kirilim.ToplamTryKarsiligi = Math.Abs(kirilim.ToplamTryKarsiligi);
            return kirilim;
        }

        /// <summary>
        /// Aktif islem turu + tarih araligi veya tum zamanlar icin BelgeDetaylari Net toplami.
        /// </summary>
        private static decimal NetToplamSql(Erp_EntitiyEntities erp, string sirketKodu, int[] turler, bool satisYon, DateTime baslangic, DateTime bitis, bool tumZamanlar)
        {
            // The query runs in the database only at Sum. A null Turu is compared as 0.
            var q = erp.BelgeDetaylari.Where(d => d.SirketKodu == sirketKodu && d.GirisCikisKodu != 0 && turler.Contains(d.Turu ?? 0));
            if (!tumZamanlar)
            {
                // Both date bounds are inclusive.
                q = q.Where(d => d.Tarih >= baslangic && d.Tarih <= bitis);
            }

            if (!satisYon)
            {
                // Casting to decimal? makes Sum over no rows return null instead of throwing, and
                // ?? turns that into 0. A null Net or GirisCikisKodu counts as 0.
                return q.Sum(x => (decimal?)((x.Net ?? 0m) * (x.GirisCikisKodu ?? 0))) ?? 0m;
            }

            // For sales direction the whole total is negated, matching the per-row flip in
            // NetToplamSatirlardan.
            return (q.Sum(x => (decimal?)((x.Net ?? 0m) * (x.GirisCikisKodu ?? 0))) ?? 0m) * -1m;
        }
    }
}
