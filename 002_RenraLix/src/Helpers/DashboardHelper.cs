/*
 * Builds Turkish display text and date ranges for a dashboard, and sums customer debit and credit
 * totals for one company. The period code 0–10 maps to a label through DonemAdiGetir and to an
 * inclusive start–end range through DonemAraligiGetir, and both use the same numbering. The range
 * ends on the last tick of its day, so callers can filter with a <= comparison.
 * CariDurumOzetiHesapla runs its filter and totals in the database and returns zeros when no rows
 * match.
 */
using System;
using System.Globalization;
using System.Linq;
using RenraLix.Models.Dashboard;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        private static string TurkceAyAdiGetir(int yil, int ay, bool kisa = false)
        {
            // Months 1–12 are used directly as indexes into the name tables.
            if (ay >= 1 && ay <= 12)
            {
                return kisa ? TurkceAyAdlariKisa[ay] : TurkceAyAdlari[ay];
            }
            var ciNeutral = CultureInfo.GetCultureInfo("tr-TR");
            var tarih = new DateTime(yil, ay, 1);
            string format = kisa ? "MMM" : "MMMM";
            return tarih.ToString(format, ciNeutral);
        }

        public static string DonemAdiGetir(int donem)
        {
            // The numbering must match the cases in DonemAraligiGetir; any other value gives
            // "Bilinmeyen" here, but DonemAraligiGetir throws.
            return donem switch
            {
                0 => "Bugün",
                1 => "Bu Hafta",
                2 => "Bu Ay",
                3 => "Bu Çeyrek",
                4 => "Bu Yıl",
                5 => "Dün",
                6 => "Geçen Hafta",
                7 => "Geçen Ay",
                8 => "Önceki Çeyrek",
                9 => "Geçen Yıl",
                10 => "Tümü",
                _ => "Bilinmeyen"
            };
        }

        public static void DonemAraligiGetir(int donem, out DateTime baslangic, out DateTime bitis, out bool tumZamanlar)
        {
            var bugun = DateTime.Today;
            tumZamanlar = false;

            switch (donem)
            {
                case 0: // Bugün
                    baslangic = bugun;
                    // Subtracting one tick makes the end inclusive: 23:59:59.9999999 of the same
                    // day.
                    bitis = bugun.AddDays(1).AddTicks(-1);
                    break;
                case 1: // Bu Hafta
                    // Weeks start on Monday. Sunday (0) becomes 6 and Monday (1) becomes 0; on a
                    // Wednesday, (3+6)%7 = 2, so the week starts two days earlier.
                    int haftaninGunu = ((int)bugun.DayOfWeek + 6) % 7;
                    baslangic = bugun.AddDays(-haftaninGunu);
                    bitis = baslangic.AddDays(7).AddTicks(-1);
                    break;
                case 2: // Bu Ay
                    baslangic = new DateTime(bugun.Year, bugun.Month, 1);
                    bitis = baslangic.AddMonths(1).AddTicks(-1);
                    break;
                case 3: // Bu Çeyrek
                    // This gives a zero-based quarter. For May, (5-1)/3 = 1, so the quarter starts
                    // in month 4.
                    int mevcutCeyrek = ((bugun.Month - 1) / 3);
                    baslangic = new DateTime(bugun.Year, (mevcutCeyrek * 3) + 1, 1);
                    bitis = baslangic.AddMonths(3).AddTicks(-1);
                    break;
                case 4: // Bu Yıl
                    baslangic = new DateTime(bugun.Year, 1, 1);
                    bitis = baslangic.AddYears(1).AddTicks(-1);
                    break;
                case 5: // Dün
                    baslangic = bugun.AddDays(-1);
                    bitis = baslangic.AddDays(1).AddTicks(-1);
                    break;
                case 6: // Geçen Hafta
                    int gecenHaftaninGunu = ((int)bugun.DayOfWeek + 6) % 7;
                    // Going back a further seven days from this week's Monday gives the Monday of
                    // the previous week.
                    baslangic = bugun.AddDays(-gecenHaftaninGunu - 7);
                    bitis = baslangic.AddDays(7).AddTicks(-1);
                    break;
                case 7: // Geçen Ay
                    baslangic = new DateTime(bugun.Year, bugun.Month, 1).AddMonths(-1);
                    bitis = baslangic.AddMonths(1).AddTicks(-1);
                    break;
                case 8: // Önceki Çeyrek
                    int ondekiCeyrek = ((bugun.Month - 1) / 3) - 1;
                    // In January–March the index becomes -1, so the range wraps to October 1 of
                    // the previous year.
                    if (ondekiCeyrek < 0)
                    {
                        baslangic = new DateTime(bugun.Year - 1, 10, 1);
                    }
                    else
                    {
                        baslangic = new DateTime(bugun.Year, (ondekiCeyrek * 3) + 1, 1);
                    }
                    bitis = baslangic.AddMonths(3).AddTicks(-1);
                    break;
                case 9: // Geçen Yıl
                    baslangic = new DateTime(bugun.Year - 1, 1, 1);
                    bitis = baslangic.AddYears(1).AddTicks(-1);
                    break;
                case 10: // Tümü
                    // The range uses a fixed early start date and the end of today, and the flag
                    // tells callers no real date filter is meant.
                    baslangic = new DateTime(1900, 1, 1);
                    bitis = bugun.AddDays(1).AddTicks(-1);
                    tumZamanlar = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(donem), "Dönem 0-10 arasında olmalıdır.");
            }
        }

        /// <summary>
        /// Potansiyel olmayan carilerin borç/alacak toplamları DB'de (GroupBy+Sum) tek SQL ile hesaplanır.
        /// </summary>
        public static CariDurumOzetiViewModel CariDurumOzetiHesapla(ErpEntityLibrary.Erp_EntitiyEntities erp, string sirketKodu)
        {
            // This stays an unexecuted query, so the Contains below becomes a subquery in the same
            // SQL statement. The explicit null test keeps customers whose flag is unset.
            var gecerliCariIdler = erp.Cariler
                .Where(c => c.SirketKodu == sirketKodu && (c.PotansiyelMusteri != true || c.PotansiyelMusteri == null))
                .Select(c => c.CariId);

            // Grouping on a constant puts every matching row into one group, so both sums come
            // from a single query. With no rows, FirstOrDefault returns null.
            var ozet = erp.CariHareketleri
                .Where(h => h.SirketKodu == sirketKodu && h.CariId.HasValue && gecerliCariIdler.Contains(h.CariId.Value))
                .GroupBy(h => 1)
                .Select(g => new
                {
                    ToplamBorc = g.Sum(x => (decimal?)(x.Borc ?? 0)) ?? 0,
                    ToplamAlacak = g.Sum(x => (decimal?)(x.Alacak ?? 0)) ?? 0
                })
                .FirstOrDefault();

            decimal cariBorcBakiyesi = ozet?.ToplamBorc ?? 0;
            decimal cariAlacakBakiyesi = ozet?.ToplamAlacak ?? 0;

            return new CariDurumOzetiViewModel
            {
                CariBorcBakiyesi = cariBorcBakiyesi,
                CariAlacakBakiyesi = cariAlacakBakiyesi,
                CariDengeNet = cariAlacakBakiyesi - cariBorcBakiyesi
            };
        }
    }
}
