/*
 * Builds the rows of a twelve-period cash-flow report as anonymous objects: running-balance rows,
 * per-item target rows and budget subtotal rows. The two balance calculators step through twelve
 * consecutive months or Monday-based weeks, starting with the current one. For each period they
 * add the incoming helper results, subtract the outgoing ones, and carry the balance forward from
 * an opening value. Their 13-slot arrays feed CreateYuruyenBakiyeSatiri, where slot 0 is the
 * opening column. Budget rows filter the forecast list by the same period windows, with period 0
 * meaning every record regardless of date, and show zeros as blanks.
 */
using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        /// <summary>
        /// Returns a 13-slot array: slot 0 holds the opening balance and slot i holds the balance
        /// after period i. Each period's movement comes from the per-date Getir helpers, called
        /// with that period's start date and the period string.
        /// </summary>
        private decimal[] CalculateRealYuruyenBakiye(string selectedPeriyot, decimal acilisBakiye)
        {
            // Read once so that all twelve period dates come from the same day, even if the loop
            // runs across midnight.
            var today = DateTime.Today;
            decimal[] yuruyenBakiye = new decimal[13];
            // Seeds the chain; every later slot builds on the one before it.
            yuruyenBakiye[0] = acilisBakiye;

            // Must run in ascending order, because slot i reads slot i-1, which has to be filled
            // already.
            for (int i = 1; i <= 12; i++)
            {
                DateTime hedefTarihi;
                // This is an exact string match, so any other value, including null, takes the
                // weekly branch.
                if (selectedPeriyot == "Aylık")
                {
                    // Example: today 15 March gives 1 March for i=1 and 1 May for i=3; starting
                    // from day 1 keeps AddMonths from clamping the day.
                    hedefTarihi = new DateTime(today.Year, today.Month, 1).AddMonths(i - 1);
                }
                else
                {
                    // Bu haftanın pazartesisi + (i-1) hafta
                    int bugunGun = ((int)today.DayOfWeek - 1 + 7) % 7;
                    // Example: on a Sunday DayOfWeek is 0, so (0-1+7)%7 = 6 and the date steps
                    // back six days to Monday; on a Monday the offset is 0. Adding (i-1)*7 then
                    // moves forward whole weeks.
                    hedefTarihi = today.AddDays(-bugunGun).Date.AddDays((i - 1) * 7);
                }

                // TAHSİLATLAR
                decimal tahsilatlar = MCekGetir(hedefTarihi, selectedPeriyot) +
                                      MSenGetir(hedefTarihi, selectedPeriyot) +
                                      VisaPosGetir(hedefTarihi, selectedPeriyot) +
                                      PlanliTahsilatGetir(hedefTarihi, selectedPeriyot) +
                                      PlanliFaturaTahsilatiGetir(hedefTarihi, selectedPeriyot) +
                                      DbsTahsilatGetir(hedefTarihi, selectedPeriyot) +
                                      FinansalTahsilatPlanlariGetir(hedefTarihi, selectedPeriyot);

                // ÖDEMELER
                decimal odemeler = BCekGetir(hedefTarihi, selectedPeriyot) +
                                   BSenGetir(hedefTarihi, selectedPeriyot) +
                                   KrediOdemeGetir(hedefTarihi, selectedPeriyot) +
                                   KrediKartiOdemesiGetir(hedefTarihi, selectedPeriyot) +
                                   PlanliOdemeGetir(hedefTarihi, selectedPeriyot) +
                                   PlanliFaturaOdemesiGetir(hedefTarihi, selectedPeriyot) +
                                   DbsOdemeGetir(hedefTarihi, selectedPeriyot) +
                                   FinansalOdemePlanlariGetir(hedefTarihi, selectedPeriyot);

                // Yürüyen Bakiye = Önceki Bakiye + Tahsilatlar - Ödemeler
                yuruyenBakiye[i] = yuruyenBakiye[i - 1] + tahsilatlar - odemeler;
            }

            // Example: opening 1000, with 500 of collections and 300 of payments in period 1,
            // gives slot 1 = 1200.
            return yuruyenBakiye;
        }

        /// <summary>
        /// Produces the same running balance as CalculateRealYuruyenBakiye, with the same date
        /// steps and the same collection and payment helpers; the hedefler list does not change the
        /// result.
        /// </summary>
        private decimal[] CalculateYuruyenBakiye(List<ButceOdemeTahsilatTahminleri> hedefler, string selectedPeriyot, decimal acilisBakiye)
        {
            decimal[] yuruyenBakiye = new decimal[13]; // 0'dan 12'ye kadar
            yuruyenBakiye[0] = acilisBakiye; // Başlangıç bakiyesi

            // Shared by all twelve iterations so the periods line up with each other.
            var today = DateTime.Today;

            // Ascending order is required because each slot adds to the previous one.
            for (int i = 1; i <= 12; i++)
            {
                // Bu periyot için tarih aralığını hesapla
                DateTime hedefTarihi;
                // Anything other than the exact string "Aylık" is treated as weekly.
                if (selectedPeriyot == "Aylık")
                {
                    // Example: today 20 October and i=4 give 1 January of the next year, because
                    // AddMonths rolls over the year.
                    hedefTarihi = new DateTime(today.Year, today.Month, 1).AddMonths(i - 1);
                }
                else
                {
                    // Haftalık
                    int bugunGun = ((int)today.DayOfWeek - 1 + 7) % 7;
                    // Example: on a Wednesday (DayOfWeek 3) the offset is 2, so the first week
                    // starts on the Monday two days earlier.
                    hedefTarihi = today.AddDays(-bugunGun).Date.AddDays((i - 1) * 7);
                }

                // TAHSİLATLAR
                decimal tahsilatlar = MCekGetir(hedefTarihi, selectedPeriyot) +
                                      MSenGetir(hedefTarihi, selectedPeriyot) +
                                      VisaPosGetir(hedefTarihi, selectedPeriyot) +
                                      PlanliTahsilatGetir(hedefTarihi, selectedPeriyot) +
                                      PlanliFaturaTahsilatiGetir(hedefTarihi, selectedPeriyot) +
                                      DbsTahsilatGetir(hedefTarihi, selectedPeriyot) +
                                      FinansalTahsilatPlanlariGetir(hedefTarihi, selectedPeriyot);

                // ÖDEMELER
                decimal odemeler = BCekGetir(hedefTarihi, selectedPeriyot) +
                                   BSenGetir(hedefTarihi, selectedPeriyot) +
                                   KrediOdemeGetir(hedefTarihi, selectedPeriyot) +
                                   KrediKartiOdemesiGetir(hedefTarihi, selectedPeriyot) +
                                   PlanliOdemeGetir(hedefTarihi, selectedPeriyot) +
                                   PlanliFaturaOdemesiGetir(hedefTarihi, selectedPeriyot) +
                                   DbsOdemeGetir(hedefTarihi, selectedPeriyot) +
                                   FinansalOdemePlanlariGetir(hedefTarihi, selectedPeriyot);

                // Yürüyen Bakiye = Önceki Bakiye + Tahsilatlar - Ödemeler
                yuruyenBakiye[i] = yuruyenBakiye[i - 1] + tahsilatlar - odemeler;
            }

            // The array has 13 slots, and slot 12 is the balance at the end of the twelfth period.
            return yuruyenBakiye;
        }

        /// <summary>
        /// The array must have at least 13 elements, or indexing throws. Values stay non-nullable
        /// decimals, so zero balances still show as 0, unlike the zero-blanking rows.
        /// </summary>
        private object CreateYuruyenBakiyeSatiri(string kalem, decimal[] yuruyenBakiye, string selectedPeriyot, string rowType = "Balance")
        {
            // Uses the same property names as the other row builders, so balance, target and
            // subtotal rows fill the same columns.
            return new
            {
                Tip = "",
                Tur = "",
                Kalem = kalem,
                BaslangicBakiyesi = yuruyenBakiye[0], // Açılış bakiyesi
                Ay1 = yuruyenBakiye[1],
                Ay2 = yuruyenBakiye[2],
                Ay3 = yuruyenBakiye[3],
                Ay4 = yuruyenBakiye[4],
                Ay5 = yuruyenBakiye[5],
                Ay6 = yuruyenBakiye[6],
                Ay7 = yuruyenBakiye[7],
                Ay8 = yuruyenBakiye[8],
                Ay9 = yuruyenBakiye[9],
                Ay10 = yuruyenBakiye[10],
                Ay11 = yuruyenBakiye[11],
                Ay12 = yuruyenBakiye[12],
                GelecekTahmini = yuruyenBakiye[12], // Son bakiye
                IsSectionHeader = false,
                RowType = rowType // "Balance"
            };
        }

        /// <summary>
        /// Header, SubHeader and Empty rows carry only the label. Other rows fetch twelve period
        /// amounts plus a total from GetHedefTutari for the given tip and tur.
        /// </summary>
        private object CreateRaporSatiri(string kalem, List<ButceOdemeTahsilatTahminleri> hedefler, string tip, string tur, string selectedPeriyot, string rowType = "Income")
        {
            // For these row types no amounts are looked up at all, and every numeric column is
            // null.
            if (rowType == "Header" || rowType == "SubHeader" || rowType == "Empty")
            {
                // Casting to decimal? gives these columns the same nullable type as the data rows
                // below.
                return new
                {
                    Tip = "", Tur = "", Kalem = kalem,
                    BaslangicBakiyesi = (decimal?)null,
                    Ay1 = (decimal?)null, Ay2 = (decimal?)null, Ay3 = (decimal?)null,
                    Ay4 = (decimal?)null, Ay5 = (decimal?)null, Ay6 = (decimal?)null,
                    Ay7 = (decimal?)null, Ay8 = (decimal?)null, Ay9 = (decimal?)null,
                    Ay10 = (decimal?)null, Ay11 = (decimal?)null, Ay12 = (decimal?)null,
                    GelecekTahmini = (decimal?)null,
                    IsSectionHeader = false,
                    RowType = rowType
                };
            }

            // Period indexes 1 to 12 match the Ay1 to Ay12 columns.
            decimal? ay1 = GetHedefTutari(hedefler, 1, tip, tur, selectedPeriyot);
            decimal? ay2 = GetHedefTutari(hedefler, 2, tip, tur, selectedPeriyot);
            decimal? ay3 = GetHedefTutari(hedefler, 3, tip, tur, selectedPeriyot);
            decimal? ay4 = GetHedefTutari(hedefler, 4, tip, tur, selectedPeriyot);
            decimal? ay5 = GetHedefTutari(hedefler, 5, tip, tur, selectedPeriyot);
            decimal? ay6 = GetHedefTutari(hedefler, 6, tip, tur, selectedPeriyot);
            decimal? ay7 = GetHedefTutari(hedefler, 7, tip, tur, selectedPeriyot);
            decimal? ay8 = GetHedefTutari(hedefler, 8, tip, tur, selectedPeriyot);
            decimal? ay9 = GetHedefTutari(hedefler, 9, tip, tur, selectedPeriyot);
            decimal? ay10 = GetHedefTutari(hedefler, 10, tip, tur, selectedPeriyot);
            decimal? ay11 = GetHedefTutari(hedefler, 11, tip, tur, selectedPeriyot);
            decimal? ay12 = GetHedefTutari(hedefler, 12, tip, tur, selectedPeriyot);
            // Index 0 requests the total, which goes to the GelecekTahmini column instead of a
            // period column.
            decimal? toplam = GetHedefTutari(hedefler, 0, tip, tur, selectedPeriyot);

            // Null ve 0 değerleri DataGrid'e gönderilmeyen şekilde düzenle (Boş görünür)
            decimal? ay1Display = (ay1.HasValue && ay1.Value != 0) ? ay1 : (decimal?)null;
            // Both a missing value and an exact 0 become null, so 0 and "no data" look the same in
            // the grid.
            decimal? ay2Display = (ay2.HasValue && ay2.Value != 0) ? ay2 : (decimal?)null;
            decimal? ay3Display = (ay3.HasValue && ay3.Value != 0) ? ay3 : (decimal?)null;
            decimal? ay4Display = (ay4.HasValue && ay4.Value != 0) ? ay4 : (decimal?)null;
            decimal? ay5Display = (ay5.HasValue && ay5.Value != 0) ? ay5 : (decimal?)null;
            decimal? ay6Display = (ay6.HasValue && ay6.Value != 0) ? ay6 : (decimal?)null;
            decimal? ay7Display = (ay7.HasValue && ay7.Value != 0) ? ay7 : (decimal?)null;
            decimal? ay8Display = (ay8.HasValue && ay8.Value != 0) ? ay8 : (decimal?)null;
            decimal? ay9Display = (ay9.HasValue && ay9.Value != 0) ? ay9 : (decimal?)null;
            decimal? ay10Display = (ay10.HasValue && ay10.Value != 0) ? ay10 : (decimal?)null;
            decimal? ay11Display = (ay11.HasValue && ay11.Value != 0) ? ay11 : (decimal?)null;
            decimal? ay12Display = (ay12.HasValue && ay12.Value != 0) ? ay12 : (decimal?)null;
            decimal? toplamDisplay = (toplam.HasValue && toplam.Value != 0) ? toplam : (decimal?)null;
            
            // BaslangicBakiyesi stays null here, because only balance rows carry an opening value.
            return new
            {
                Tip = "", Tur = "", Kalem = kalem,
                BaslangicBakiyesi = (decimal?)null,
                Ay1 = ay1Display,
                Ay2 = ay2Display,
                Ay3 = ay3Display,
                Ay4 = ay4Display,
                Ay5 = ay5Display,
                Ay6 = ay6Display,
                Ay7 = ay7Display,
                Ay8 = ay8Display,
                Ay9 = ay9Display,
                Ay10 = ay10Display,
                Ay11 = ay11Display,
                Ay12 = ay12Display,
                GelecekTahmini = toplamDisplay,
                IsSectionHeader = false,
                RowType = rowType // "Income", "Expense", or "Balance"
            };
        }

        /// <summary>
        /// Sums the budget forecasts of one tip for each period, with each sum currency-converted.
        /// Zero sums are turned into nulls, and the row is flagged as a section header.
        /// </summary>
        private object CreateButceToplamSatiri(string kalem, List<ButceOdemeTahsilatTahminleri> hedefler, string tip, string selectedPeriyot, string rowType = "SubTotal")
        {
            // GetButceToplamTutari para birimi dönüşümü yapıyor
            decimal ay1 = GetButceToplamTutari(hedefler, 1, tip, selectedPeriyot);
            // Each call filters the whole list again for one period window, so the row scans
            // hedefler thirteen times.
            decimal ay2 = GetButceToplamTutari(hedefler, 2, tip, selectedPeriyot);
            decimal ay3 = GetButceToplamTutari(hedefler, 3, tip, selectedPeriyot);
            decimal ay4 = GetButceToplamTutari(hedefler, 4, tip, selectedPeriyot);
            decimal ay5 = GetButceToplamTutari(hedefler, 5, tip, selectedPeriyot);
            decimal ay6 = GetButceToplamTutari(hedefler, 6, tip, selectedPeriyot);
            decimal ay7 = GetButceToplamTutari(hedefler, 7, tip, selectedPeriyot);
            decimal ay8 = GetButceToplamTutari(hedefler, 8, tip, selectedPeriyot);
            decimal ay9 = GetButceToplamTutari(hedefler, 9, tip, selectedPeriyot);
            decimal ay10 = GetButceToplamTutari(hedefler, 10, tip, selectedPeriyot);
            decimal ay11 = GetButceToplamTutari(hedefler, 11, tip, selectedPeriyot);
            decimal ay12 = GetButceToplamTutari(hedefler, 12, tip, selectedPeriyot);
            // Period 0 sums all matching records, whatever their date, so it can exceed the sum of
            // Ay1 to Ay12.
            decimal toplam = GetButceToplamTutari(hedefler, 0, tip, selectedPeriyot);
            
            // Null ve 0 değerleri DataGrid'e gönderilmeyen şekilde düzenle (Boş görünür)
            decimal? ay1Display = ay1 == 0 ? (decimal?)null : ay1;
            // GetButceToplamTutari never returns null, so only an exact 0 is blanked.
            decimal? ay2Display = ay2 == 0 ? (decimal?)null : ay2;
            decimal? ay3Display = ay3 == 0 ? (decimal?)null : ay3;
            decimal? ay4Display = ay4 == 0 ? (decimal?)null : ay4;
            decimal? ay5Display = ay5 == 0 ? (decimal?)null : ay5;
            decimal? ay6Display = ay6 == 0 ? (decimal?)null : ay6;
            decimal? ay7Display = ay7 == 0 ? (decimal?)null : ay7;
            decimal? ay8Display = ay8 == 0 ? (decimal?)null : ay8;
            decimal? ay9Display = ay9 == 0 ? (decimal?)null : ay9;
            decimal? ay10Display = ay10 == 0 ? (decimal?)null : ay10;
            decimal? ay11Display = ay11 == 0 ? (decimal?)null : ay11;
            decimal? ay12Display = ay12 == 0 ? (decimal?)null : ay12;
            decimal? toplamDisplay = toplam == 0 ? (decimal?)null : toplam;
            
            // IsSectionHeader is true only in this builder; every other row sets it false.
            return new
            {
                Tip = "", Tur = "", Kalem = kalem,
                BaslangicBakiyesi = (decimal?)null,
                Ay1 = ay1Display,
                Ay2 = ay2Display,
                Ay3 = ay3Display,
                Ay4 = ay4Display,
                Ay5 = ay5Display,
                Ay6 = ay6Display,
                Ay7 = ay7Display,
                Ay8 = ay8Display,
                Ay9 = ay9Display,
                Ay10 = ay10Display,
                Ay11 = ay11Display,
                Ay12 = ay12Display,
                GelecekTahmini = toplamDisplay,
                IsSectionHeader = true,
                RowType = rowType // "SubTotal"
            };
        }

        /// <summary>
        /// Sums the positive Tahsilat or Odeme values of the records in one period window, then
        /// converts the result with the currentDovizTuruIndex field. A tip of "Tahsilat" selects
        /// Tahsilat, and any other tip selects Odeme.
        /// </summary>
        private decimal GetButceToplamTutari(List<ButceOdemeTahsilatTahminleri> hedefler, int periyot, string tip, string selectedPeriyot)
        {
            // If no record matches, the sum stays 0, and 0 is what gets converted.
            decimal tutar = 0;

            // Period 0 ignores Tarih entirely, so records without a date count only here.
            if (periyot == 0) // Toplam
            {
                // A null amount compared with > 0 is false, so nulls and non-positive amounts drop
                // out before the ?? 0 fallback is reached.
                tutar = hedefler.Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0)
                               .Sum(x => tip == "Tahsilat" ? x.Tahsilat ?? 0 : x.Odeme ?? 0);
            }
            else // Belirli periyot için hedefler
            {
                // Month windows start from today rather than from the first of the month, but
                // AddMonths keeps the month correct.
                if (selectedPeriyot == "Aylık")
                {
                    var currentDate = DateTime.Today;
                    // Example: on 31 January, periyot 2 gives 29 February in a leap year;
                    // AddMonths clamps the day, and only the year and month are used next.
                    var century = currentDate.AddMonths(periyot - 1);
                    // Midnight on the first day of the target month, the lower bound of the
                    // window.
                    var ayBaslangic = new DateTime(century.Year, century.Month, 1, 0, 0, 0, 0);
                    // Example: 1 February 2024 plus one month, minus one day, gives 29 February;
                    // the added time moves the bound to 23:59:59.999 of that day.
                    var ayBitis = ayBaslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);

                    // Records without a Tarih are excluded from every period window.
                    tutar = hedefler.Where(x => x.Tarih.HasValue && x.Tarih.Value >= ayBaslangic && x.Tarih.Value <= ayBitis)
                                    .Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0)
                                    .Sum(x => tip == "Tahsilat" ? x.Tahsilat ?? 0 : x.Odeme ?? 0);
                }
                else // Haftalık
                {
                    var bugun = DateTime.Today;
                    var bugunGun = ((int)bugun.DayOfWeek - 1 + 7) % 7;
                    // Same Monday calculation as the balance loops: periyot 1 is the current week,
                    // and each further period adds seven days.
                    var haftaBaslangic = bugun.AddDays(-bugunGun).Date.AddDays((periyot - 1) * 7);
                    // Monday plus six days is Sunday, and the bound runs through the last
                    // millisecond of that day.
                    var haftaBitis = haftaBaslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);

                    // A record whose Tarih falls exactly on the Monday at midnight belongs to this
                    // week.
                    tutar = hedefler.Where(x => x.Tarih.HasValue && x.Tarih.Value >= haftaBaslangic && x.Tarih.Value <= haftaBitis)
                                    .Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0)
                                    .Sum(x => tip == "Tahsilat" ? x.Tahsilat ?? 0 : x.Odeme ?? 0);
                }
            }

            // PARA BİRİMİ DÖNÜŞÜMÜ UYGULA
            decimal convertedTutar = ConvertToSelectedCurrency(tutar, currentDovizTuruIndex);
            
            // Conversion is applied after summing, so the total is converted once rather than
            // record by record.
            return convertedTutar;
        }

        /// <summary>
        /// Same windows and filters as GetButceToplamTutari, but returns the sum in the records'
        /// own units.
        /// </summary>
        private decimal GetButceToplamTutariRaw(List<ButceOdemeTahsilatTahminleri> hedefler, int periyot, string tip, string selectedPeriyot)
        {
            // Dönüşüm yapılmayan ham bütçe değeri
            decimal tutar = 0;

            // Like the converted version, period 0 sums every positive amount regardless of date.
            if (periyot == 0) // Toplam
            {
                tutar = hedefler.Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0)
                               .Sum(x => tip == "Tahsilat" ? x.Tahsilat ?? 0 : x.Odeme ?? 0);
            }
            else // Belirli periyot için hedefler
            {
                // Anything other than "Aylık" falls through to the weekly window.
                if (selectedPeriyot == "Aylık")
                {
                    var currentDate = DateTime.Today;
                    var century = currentDate.AddMonths(periyot - 1);
                    var ayBaslangic = new DateTime(century.Year, century.Month, 1, 0, 0, 0, 0);
                    var ayBitis = ayBaslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);

                    tutar = hedefler.Where(x => x.Tarih.HasValue && x.Tarih.Value >= ayBaslangic && x.Tarih.Value <= ayBitis)
                                    .Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0)
                                    .Sum(x => tip == "Tahsilat" ? x.Tahsilat ?? 0 : x.Odeme ?? 0);
                }
                else // Haftalık
                {
                    var bugun = DateTime.Today;
                    var bugunGun = ((int)bugun.DayOfWeek - 1 + 7) % 7;
                    var haftaBaslangic = bugun.AddDays(-bugunGun).Date.AddDays((periyot - 1) * 7);
                    var haftaBitis = haftaBaslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(999);

                    tutar = hedefler.Where(x => x.Tarih.HasValue && x.Tarih.Value >= haftaBaslangic && x.Tarih.Value <= haftaBitis)
                                    .Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0)
                                    .Sum(x => tip == "Tahsilat" ? x.Tahsilat ?? 0 : x.Odeme ?? 0);
                }
            }

            // The result is returned unconverted, so callers must not mix it with values from
            // GetButceToplamTutari.
            return tutar;
        }

    }
}
