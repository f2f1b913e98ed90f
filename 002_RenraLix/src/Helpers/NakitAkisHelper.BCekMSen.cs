/*
 * Sums, for the week or calendar month containing a date, the amounts of two kinds of ERP records
 * whose shifted due date falls in that window, then converts the total to the selected currency.
 * Both methods build the same window and query rows for _sirketKodu with the newest buying rate of
 * each foreign currency. Each due date is moved through HesaplaVadeTarihi, and each row adds its
 * foreign amount times that rate or its local amount.
 */
using ErpEntityLibrary;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        public decimal BCekGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            // True moves every due date one business day later through HesaplaVadeTarihi; false
            // passes 0.
            int businessDaysToAdd = CekBirSonrakiIsGunu ? 1 : 0;

            // Any value other than "Haftalık" picks the month. Weekly, (DayOfWeek - 1 + 7) % 7
            // counts days back to Monday, so Wednesday (3) goes back 2 and Sunday (0) goes back 6.
            // The end is that Monday plus 6 days at 23:59:59 plus 99 ms. Monthly, the window runs
            // from the 1st to the last day of the month.
            var (baslangicTarihi, bitisTarihi) = selectedPeriyot == "Haftalık"
         ? (tarih.AddDays(-(((int)tarih.DayOfWeek - 1 + 7) % 7)).Date,
            tarih.AddDays(-(((int)tarih.DayOfWeek - 1 + 7) % 7) + 6).Date.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99))
         : (new DateTime(tarih.Year, tarih.Month, 1),
            new DateTime(tarih.Year, tarih.Month, 1).AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99));

            decimal toplamBCek = 0;

            // The query is deferred and runs during the foreach. Rows in currency 1 or below get a
            // rate of 1.
            var cekler = erp.Cekler
       .Where(ck => ck.SirketKodu == _sirketKodu && ck.Tur == 2 && ck.Durumu == 1)
       .OrderBy(ck => ck.Id)
       .Select(ck => new
       {
           ck.Vade,
           ck.Tutar,
           ck.DovizTutari,
           ck.DovizTuru,
           Kur = ck.DovizTuru > 1
           ? erp.DovizKurlari.Where(ku => ku.DovizTuru == ck.DovizTuru)
              .OrderByDescending(ku => ku.Tarih)
              .FirstOrDefault().AlisKuru
           : (decimal?)(decimal)1
       });
            try
            {
                foreach (var cek in cekler)
                {
                    if (cek.Vade.HasValue)
                    {
                        DateTime vadeTarihi = HesaplaVadeTarihi(cek.Vade.Value, businessDaysToAdd);
                        // Both bounds are inclusive.
                        if (vadeTarihi >= baslangicTarihi && vadeTarihi <= bitisTarihi)
                        {
                            if (cek.DovizTuru > 1)
                            {
                                // A missing foreign amount counts as 0 and a missing rate as 1, so
                                // 100 units at rate 30 add 3000.
                                toplamBCek += (cek.DovizTutari ?? 0) * (cek.Kur ?? 1);
                            }
                            else
                            {
                                toplamBCek += (cek.Tutar ?? 0);
                            }
                        }
                    }
                }
            }
            catch { throw; }

            // The total is in local currency until this conversion.
            return ConvertToSelectedCurrency(toplamBCek, currentDovizTuruIndex);
        }

        public decimal MSenGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            DateTime vadeTarihi = HesaplaVadeTarihi(tarih, SenetIsGunu);
            var (baslangicTarihi, bitisTarihi) = selectedPeriyot == "Haftalık"
     ? (tarih.AddDays(-(((int)tarih.DayOfWeek - 1 + 7) % 7)).Date,
        tarih.AddDays(-(((int)tarih.DayOfWeek - 1 + 7) % 7) + 6).Date.AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99))
     : (new DateTime(tarih.Year, tarih.Month, 1),
        new DateTime(tarih.Year, tarih.Month, 1).AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99));

            decimal toplamMSen = 0;

            // Same query shape as in BCekGetir, but it filters Senetler with Tur 1 and Durumu 0 or
            // 3.
            var cekler = erp.Senetler
                .Where(kasa => kasa.SirketKodu == _sirketKodu && kasa.Tur == 1 && (kasa.Durumu == 0 || kasa.Durumu == 3))
    .OrderBy(ck => ck.Id)
    .Select(ck => new
    {
        ck.Vade,
        ck.Tutar,
        ck.DovizTutari,
        ck.DovizTuru,
        Kur = ck.DovizTuru > 1
            ? erp.DovizKurlari.Where(ku => ku.DovizTuru == ck.DovizTuru)
               .OrderByDescending(ku => ku.Tarih)
               .FirstOrDefault().AlisKuru
            : (decimal?)(decimal)1
    });
            try
            {
                foreach (var cek in cekler)
                {
                    if (cek.Vade.HasValue)
                    {
                        // SenetIsGunu is passed directly as the number of business days to add.
                        DateTime vade = HesaplaVadeTarihi(cek.Vade.Value, SenetIsGunu);
                        if (vade >= baslangicTarihi && vade <= bitisTarihi)
                        {
                            if (cek.DovizTuru > 1)
                            {
                                toplamMSen += (cek.DovizTutari ?? 0) * (cek.Kur ?? 1);
                            }
                            else
                            {
                                toplamMSen += (cek.Tutar ?? 0);
                            }
                        }
                    }
                }
            }
            catch { throw; }

            return ConvertToSelectedCurrency(toplamMSen, currentDovizTuruIndex);
        }

    }
}
