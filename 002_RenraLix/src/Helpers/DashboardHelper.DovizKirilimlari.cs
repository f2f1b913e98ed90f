/*
 * Builds a per-currency breakdown of document totals for the dashboard, and assembles the VAT and
 * financial summary view models. The query method filters detail rows by company, a non-zero
 * entry/exit code, the given types and, optionally, a date range. It groups them by currency in
 * the database and derives a net amount and a rate for each group. Each group is added to one
 * breakdown through BelgeDovizKirilimEkle, and every total is made absolute at the end. The two
 * builders derive net VAT and profit figures, with percentages of sales from YuzdeOran.
 */
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;
using System;
using System.Linq;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        #region Belge türüne göre: belge sayısı, net toplam, doviz tutarı (ön yüz grafiği / liste)
        private static DashboardDovizKirilimViewModel BelgeTuruneGoreToplamlarDovizKirilimlariSql(
            ErpEntityLibrary.Erp_EntitiyEntities erp,
            string sirketKodu,
            int[] turler,
            DateTime baslangic,
            DateTime bitis,
            bool tumZamanlar)
        {
            DashboardDovizKirilimViewModel kirilim = new DashboardDovizKirilimViewModel();

            IQueryable<BelgeDetaylari> sorgu;

            // GirisCikisKodu is the sign multiplier in the sums, so rows where it is null or 0 are
            // dropped. Such rows would add nothing to the totals but would still pull down the
            // average rate. A null Turu matches only if turler contains 0.
            sorgu = erp.BelgeDetaylari
                .Where(d => d.SirketKodu == sirketKodu
                            && d.GirisCikisKodu != null
                            && d.GirisCikisKodu != 0
                            && turler.Contains(d.Turu ?? (short)0));

            // When tumZamanlar is true, baslangic and bitis are ignored; otherwise both bounds are
            // inclusive.
            if (!tumZamanlar)
            {
                sorgu = sorgu.Where(d => d.Tarih >= baslangic && d.Tarih <= bitis);
            }

            // Rows are grouped by currency. A null currency counts as 1, the same bucket
            // BelgeDovizKirilimEkle adds to Try. Each group sums Net × GirisCikisKodu, so entries
            // and exits offset one another. It also sums each line's amount divided by its own rate,
            // treating a null or non-positive rate as 1, and the foreign amount is derived from that sum.
            var satirlar = sorgu
                .GroupBy(d => new { DovizTuru = (int)(d.DovizTuru ?? (short)1) })
                .Select(g => new
                {
                    g.Key.DovizTuru,
                    NetCarpan = g.Sum(x =>
                        (decimal?)((x.Net ?? 0m) * (x.GirisCikisKodu ?? (short)0))) ?? 0m,
                    DovizNet = g.Sum(x =>
                        (decimal?)((x.Net ?? 0m) * (x.GirisCikisKodu ?? (short)0)
                            / ((x.DovizKuru ?? 1m) > 0m ? (x.DovizKuru ?? 1m) : 1m))) ?? 0m,
                    OrtKur = g.Average(x => (decimal?)(x.DovizKuru ?? 1m)) ?? 1m
                })
                .ToList();

            for (int i = 0; i < satirlar.Count; i++)
            {
                var satir = satirlar[i];
                decimal netTutar = satir.NetCarpan;
                // The rate is the net total over the summed per-line foreign amounts (the average
                // rate when those sum to 0). A zero or negative rate falls back to 1 so
                // DovizTutarHesapla never gets a non-positive rate.
                decimal agirlikliKur = satir.DovizNet != 0m ? netTutar / satir.DovizNet : satir.OrtKur;
                decimal ortKur = agirlikliKur > 0 ? agirlikliKur : 1m;
                // For example, a USD group with an entry of Net 300 at rate 30 and an entry of Net
                // 640 at rate 32 gives NetCarpan 940 and DovizNet 10 + 20 = 30, so the rate passed
                // on is 940 / 30 ≈ 31.33.
                BelgeDovizKirilimEkle(kirilim, satir.DovizTuru, DovizTutarHesapla(netTutar, satir.DovizTuru, ortKur), netTutar);
            }

            // Signs are dropped only after every group has been added, so entries and exits within
            // the sums have already cancelled; a total dominated by exits shows as positive.
            kirilim.Try = Math.Abs(kirilim.Try);
            kirilim.Usd = Math.Abs(kirilim.Usd);
            kirilim.Eur = Math.Abs(kirilim.Eur);
            kirilim.ToplamTryKarsiligi = Math.Abs(kirilim.ToplamTryKarsiligi);
            return kirilim;
        }

        /// <summary>
        /// Currency code 2 goes to Usd, 3 to Eur, and 1 or null to Try. Any other code adds to no
        /// currency field but still adds tlTutar to ToplamTryKarsiligi.
        /// </summary>
        private static void BelgeDovizKirilimEkle(DashboardDovizKirilimViewModel hedef, int? dovizTuru, decimal dovizTutar, decimal tlTutar)
        {
            switch (dovizTuru ?? 1)
            {
                case 2:
                    hedef.Usd += dovizTutar;
                    break;
                case 3:
                    hedef.Eur += dovizTutar;
                    break;
                case 1:
                    hedef.Try += dovizTutar;
                    break;
            }

            hedef.ToplamTryKarsiligi += tlTutar;
        }

        /// <summary>
        /// Codes without a case fall to the default, so 5 returns "Belge Türü 5".
        /// </summary>
        private static string BelgeTuruAdiGetir(int turu)
        {
            switch (turu)
            {
                case 1:
                    return "Alım Faturası";
                case 2:
                    return "Müstahsil Makbuzu";
                case 3:
                    return "Toptan Satış İade Faturası";
                case 4:
                    return "Alınan Hizmet Faturası";
                case 6:
                    return "Alım İade Faturası";
                case 7:
                    return "Perakende Satış Fişi";
                case 8:
                    return "Toptan Satış Faturası";
                case 9:
                    return "Verilen Hizmet Faturası";
                case 10:
                    return "Kesilen SMM";
                case 11:
                    return "Alım İrsaliyesi";
                case 13:
                    return "Toptan Satış İade İrsaliyesi";
                case 16:
                    return "Alım İade İrsaliyesi";
                case 18:
                    return "Toptan Satış İrsaliyesi";
                default:
                    return "Belge Türü " + turu;
            }
        }
        #endregion
        #region Dashboard viewmodel oluşturma

        /// <summary>
        /// At most one of the payable and refund fields is non-zero. For example, kesilen 100 and
        /// alinan 150 give net −50, so KdvOdenecek is 0 and KdvIadeAlacagi is 50.
        /// </summary>
        private static KdvDurumuViewModel KdvDurumuViewModelOlustur(decimal kesilen, decimal alinan)
        {
            decimal net = kesilen - alinan;
            return new KdvDurumuViewModel
            {
                HesaplananKdv = kesilen,
                AlinanKdv = alinan,
                KdvOdenecek = net > 0 ? net : 0,
                KdvIadeAlacagi = net < 0 ? -net : 0
            };
        }

        /// <summary>
        /// For example, satis 1000, alis 600 and giderler 100 give a gross profit of 400 and an
        /// operating profit of 300; NetKar repeats the operating profit, and every ratio is taken
        /// against satis.
        /// </summary>
        private static FinansalOzetViewModel FinansalOzetViewModelOlustur(decimal satis, decimal alis, decimal giderler)
        { decimal bruk = satis - alis;
            decimal faaliyet = bruk - giderler; //Net Kar ve Faaliyet Kari aynı olarak gösteriliyor, aralarında ön yüzden bakıldığında herhangi bir fark bulunmamakta.
            return new FinansalOzetViewModel
            {
                SatisNet = satis,
                BrutKar = bruk,
                BrutKarOran = YuzdeOran(bruk, satis),
                Giderler = giderler,
                GiderlerOran = YuzdeOran(giderler, satis),
                FaaliyetKari = faaliyet,
                FaaliyetKariOran = YuzdeOran(faaliyet, satis),
                NetKar = faaliyet,
                NetKarOran = YuzdeOran(faaliyet, satis)
            };
        }
        #endregion
    }
}
