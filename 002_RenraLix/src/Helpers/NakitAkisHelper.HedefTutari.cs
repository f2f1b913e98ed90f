/*
 * Totals budget targets and open cheques for a cash-flow view. GetHedefTutari sums the collection
 * or payment targets of one type, either overall or for a Monday-based week or a month offset from
 * today. MCekGetir adds up matching cheques whose due date, after HesaplaVadeTarihi's weekend or
 * business-day shift, falls in the week or month containing a given date. Both pass their total
 * through ConvertToSelectedCurrency with the shared currentDovizTuruIndex, and the cheque logic
 * also reads CekBirSonrakiIsGunu.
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
        /// Returns the Tahsilat total when tip is "Tahsilat" and the Odeme total for any other tip.
        /// Rows whose chosen amount is null or not positive are left out, because the lifted
        /// comparison with 0 is false for null.
        /// </summary>
        private decimal? GetHedefTutari(List<ButceOdemeTahsilatTahminleri> hedefler, int periyot, string tip, string tur, string selectedPeriyot)
        {
            decimal totalRaw = 0;
            // Periyot 0 ignores dates, so rows without a Tarih are counted as well.
            if (periyot == 0)
            {
                totalRaw = hedefler
                    .Where(x => (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0 && x.TuruYazi == tur)
                    .Sum(x => tip == "Tahsilat" ? (x.Tahsilat ?? 0) : (x.Odeme ?? 0));
            }
            else
            {
                DateTime tarih1, tarih2;
                if (selectedPeriyot == "Aylık")
                {
                    tarih1 = DateTime.Today;
                    // Moves today by (1 - day-of-week) days, so a Wednesday becomes that week's
                    // Monday. Periyot 1 then takes that date's month, and 2 takes the month after.
                    tarih2 = tarih1.AddDays(-(int)tarih1.DayOfWeek + 1);
                    DateTime ilgiliAy = tarih2.AddMonths(periyot - 1);
                    DateTime ayBaslangic = new DateTime(ilgiliAy.Year, ilgiliAy.Month, 1, 0, 0, 0);
                    tarih2 = ayBaslangic.AddMonths(1);
                    // The first day of the next month minus one day, plus 23:59:59.999, gives the
                    // last millisecond of the month, so the inclusive <= test below covers the
                    // whole final day.
                    tarih2 = tarih2.AddDays(-1);
                    tarih2 = tarih2.AddHours(23);
                    tarih2 = tarih2.AddMinutes(59);
                    tarih2 = tarih2.AddSeconds(59);
                    DateTime ayBitis = tarih2.AddMilliseconds(999);
                    totalRaw = hedefler
                        .Where(x => x.Tarih.HasValue && x.Tarih.Value >= ayBaslangic && x.Tarih.Value <= ayBitis &&
                                    (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0 && x.TuruYazi == tur)
                        .Sum(x => tip == "Tahsilat" ? (x.Tahsilat ?? 0) : (x.Odeme ?? 0));
                }
                else
                {
                    tarih1 = DateTime.Today;
                    // Days since Monday: Monday 0, Wednesday 2, Sunday 6. The week therefore
                    // always starts on Monday.
                    tarih2 = tarih1.AddDays(-(((int)tarih1.DayOfWeek - 1 + 7) % 7));
                    var haftaBaslangicTemp = new DateTime(tarih2.Year, tarih2.Month, tarih2.Day, 0, 0, 0);
                    // Periyot 1 is the current week and periyot 2 is next week.
                    DateTime haftaBaslangic = haftaBaslangicTemp.AddDays((periyot - 1) * 7);
                    tarih2 = haftaBaslangic.AddDays(6);
                    tarih2 = tarih2.AddHours(23);
                    tarih2 = tarih2.AddMinutes(59);
                    tarih2 = tarih2.AddSeconds(59);
                    DateTime haftaBitis = tarih2.AddMilliseconds(999);
                    totalRaw = hedefler
                        .Where(x => x.Tarih.HasValue && x.Tarih.Value >= haftaBaslangic && x.Tarih.Value <= haftaBitis &&
                                    (tip == "Tahsilat" ? x.Tahsilat : x.Odeme) > 0 && x.TuruYazi == tur)
                        .Sum(x => tip == "Tahsilat" ? (x.Tahsilat ?? 0) : (x.Odeme ?? 0));
                }
            }
            return ConvertToSelectedCurrency(totalRaw, currentDovizTuruIndex);
        }

        private DateTime HesaplaVadeTarihi(DateTime baslangicTarihi, int isGunu)
        {
            // The time part is dropped, so returned dates are always at midnight.
            DateTime vadeTarihi = baslangicTarihi.Date;
            // With the next-business-day option on and isGunu 1, a weekend date moves forward to
            // Monday (Saturday +2, Sunday +1). A weekday moves back one business day, and Monday
            // goes to the previous Friday.
            if (CekBirSonrakiIsGunu && isGunu == 1)
            {
                if (vadeTarihi.DayOfWeek == DayOfWeek.Sunday || vadeTarihi.DayOfWeek == DayOfWeek.Saturday)
                {
                    vadeTarihi = vadeTarihi.AddDays(vadeTarihi.DayOfWeek == DayOfWeek.Sunday ? 1 : 2);
                }
                else
                {
                    switch (vadeTarihi.DayOfWeek)
                    {
                        case DayOfWeek.Monday: vadeTarihi = vadeTarihi.AddDays(-3); break;
                        case DayOfWeek.Tuesday: vadeTarihi = vadeTarihi.AddDays(-1); break;
                        case DayOfWeek.Wednesday: vadeTarihi = vadeTarihi.AddDays(-1); break;
                        case DayOfWeek.Thursday: vadeTarihi = vadeTarihi.AddDays(-1); break;
                        case DayOfWeek.Friday: vadeTarihi = vadeTarihi.AddDays(-1); break;
                    }
                }
            }
            else
            {
                // Otherwise a weekend start is moved to Monday first. With isGunu 0 this is the
                // only change.
                if (vadeTarihi.DayOfWeek == DayOfWeek.Saturday)
                    vadeTarihi = vadeTarihi.AddDays(2);
                else if (vadeTarihi.DayOfWeek == DayOfWeek.Sunday)
                    vadeTarihi = vadeTarihi.AddDays(1);

                // Counts isGunu weekdays forward. A weekend step decrements i, so it is not
                // counted. Example: a Friday with isGunu 1 steps through Saturday and Sunday to
                // Monday.
                for (int i = 0; i < isGunu; i++)
                {
                    vadeTarihi = vadeTarihi.AddDays(1);
                    if (vadeTarihi.DayOfWeek == DayOfWeek.Saturday || vadeTarihi.DayOfWeek == DayOfWeek.Sunday)
                        i--;
                }

                if (vadeTarihi.DayOfWeek == DayOfWeek.Saturday)
                    vadeTarihi = vadeTarihi.AddDays(2);
                else if (vadeTarihi.DayOfWeek == DayOfWeek.Sunday)
                    vadeTarihi = vadeTarihi.AddDays(1);
            }
            return vadeTarihi;
        }

        public decimal MCekGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            // The value 1 routes HesaplaVadeTarihi into its next-business-day branch. The value 0
            // applies only the weekend shift.
            int cekGunu = CekBirSonrakiIsGunu ? 1 : 0;
            DateTime baslangicTarihi, bitisTarihi;

            if (selectedPeriyot == "Haftalık")
            {
                // The same Monday-based offset as in GetHedefTutari, but applied to the given
                // tarih rather than today.
                int diff = ((int)tarih.DayOfWeek - 1 + 7) % 7;
                var tmpStart = tarih.AddDays(-diff);
                baslangicTarihi = tmpStart.Date;
                var tmpEnd = baslangicTarihi.AddDays(6);
                tmpEnd = tmpEnd.AddHours(23);
                tmpEnd = tmpEnd.AddMinutes(59);
                tmpEnd = tmpEnd.AddSeconds(59);
                // Adjusted due dates are at midnight, so any cheque falling on the window's last
                // day still passes the <= check.
                bitisTarihi = tmpEnd.AddMilliseconds(99);
            }
            else
            {
                baslangicTarihi = new DateTime(tarih.Year, tarih.Month, 1);
                var tmpEnd = baslangicTarihi.AddMonths(1);
                tmpEnd = tmpEnd.AddDays(-1);
                tmpEnd = tmpEnd.AddHours(23);
                tmpEnd = tmpEnd.AddMinutes(59);
                tmpEnd = tmpEnd.AddSeconds(59);
                bitisTarihi = tmpEnd.AddMilliseconds(99);
            }

            decimal mCekTutari = 0;
            // Takes the company's cheques with Tur 1 and Durumu 0 or 3, ordered by Id.
            var cekler = erp.Cekler.Where(kasa => kasa.SirketKodu == (_sirketKodu ?? _sirketKodu) &&
            kasa.Tur == 1 && (kasa.Durumu == 0 || kasa.Durumu == 3))
                .OrderBy(ck => ck.Id);
            var q = cekler.Select(ck => new {
                Vade = ck.Vade,
                Tutar = ck.Tutar,
                DovizTutar = ck.DovizTutari,
                DovizTuru = ck.DovizTuru,
                Kur = (ck.DovizTuru > 1) ?
                erp.DovizKurlari.Where(ku => (ku.DovizTuru == (ck.DovizTuru)))
                .OrderByDescending(ku => ku.Tarih)
                .FirstOrDefault().AlisKuru
                : (decimal?)1
            });

            try
            {
                foreach (var ck in q)
                {
                    if (ck.Vade.HasValue)
                    {
                        // The window test uses the shifted due date, not the stored Vade.
                        var gunluFazlalıkVadeTarihi = HesaplaVadeTarihi(ck.Vade.Value, cekGunu);

                        if (gunluFazlalıkVadeTarihi >= baslangicTarihi && gunluFazlalıkVadeTarihi <= bitisTarihi)
                        {
                            // Foreign cheques add DovizTutar × Kur, while others add Tutar
                            // directly. Missing amounts count as 0.
                            if (ck.DovizTuru > 1)
                                mCekTutari += (ck.DovizTutar ?? 0) * (ck.Kur ?? 1);
                            else
                                mCekTutari += ck.Tutar ?? 0;
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            
            return ConvertToSelectedCurrency(mCekTutari, currentDovizTuruIndex);
        }
    }
}
