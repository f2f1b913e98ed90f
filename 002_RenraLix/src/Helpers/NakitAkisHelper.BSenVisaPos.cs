/*
 * Computes two cash-flow totals for the week or month containing a given date: note amounts that
 * fall due in that period, and POS amounts whose block is released in it. Both methods build the
 * same window, either Monday to Sunday or a calendar month, and filter by _sirketKodu. They sum
 * the matching amounts and pass the total through ConvertToSelectedCurrency with
 * currentDovizTuruIndex. Any period value other than "Haftalık" selects the month window.
 */
using ErpEntityLibrary;
using System;
using System.Linq;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        // BSenGetir metodu
        public decimal BSenGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            DateTime baslangicTarihi1;
            DateTime bitisTarihi1;

            if (selectedPeriyot == "Haftalık")
            {
                // This shifts the day number so that Monday is 0 and Sunday is 6. For a Wednesday,
                // (3 - 1 + 7) % 7 = 2, so the start moves back two days; for a Sunday, (0 - 1 + 7)
                // % 7 = 6.
                int dayOfWeek = ((int)tarih.DayOfWeek - 1 + 7) % 7; // Pazartesi=0
                var haftaBaslangic = tarih.AddDays(-dayOfWeek);
                baslangicTarihi1 = haftaBaslangic.Date;
                // The end is Sunday of the same week, set near the end of that day, so vade times
                // later on Sunday still fall inside the inclusive comparison.
                bitisTarihi1 = haftaBaslangic.Date.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangicTarihi1 = new DateTime(tarih.Year, tarih.Month, 1);
                // Adding one month to the 1st and stepping back one day gives the last day of that
                // month, whatever its length.
                bitisTarihi1 = baslangicTarihi1.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }

            decimal toplamBTutar = 0;

            // For notes with DovizTuru above 1, the query also picks the AlisKuru of that
            // currency's most recent DovizKurlari row by Tarih; other notes get a rate of 1.
            var senetler = erp.Senetler
                .Where(ck => ck.SirketKodu == _sirketKodu && ck.Tur == 2 && (ck.Durumu == 0 || ck.Durumu == 1))
                .OrderBy(ck => ck.Id)
                .Select(ck => new
                {
                    ck.Vade,
                    ck.Tutar,
                    DovizTutar = ck.DovizTutari,
                    ck.DovizTuru,
                    Kur = ck.DovizTuru > 1
                        ? erp.DovizKurlari.Where(ku => ku.DovizTuru == ck.DovizTuru)
                                          .OrderByDescending(ku => ku.Tarih)
                                          .FirstOrDefault().AlisKuru
                        : 1
                });

            try
            {
                foreach (var senet in senetler)
                {
                    if (senet.Vade.HasValue)
                    {
                        // senet.Vade Nullable<DateTime> olduğu için .Value kullanıyoruz.
                        DateTime senetVade = HesaplaVadeTarihi(senet.Vade.Value, SenetIsGunu);
                        if (senetVade >= baslangicTarihi1 && senetVade <= bitisTarihi1)
                        {
                            if (senet.DovizTuru > 1)
                            {
                                // Foreign-currency notes are converted with the looked-up rate. A
                                // missing rate counts as 1, and a missing foreign amount counts as
                                // 0.
                                toplamBTutar += senet.DovizTutar.GetValueOrDefault() * senet.Kur.GetValueOrDefault(1);
                            }
                            else
                            {
                                toplamBTutar += senet.Tutar.GetValueOrDefault();
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }

            return ConvertToSelectedCurrency(toplamBTutar, currentDovizTuruIndex);
        }

        // VisaPosGetir metodu
        public decimal VisaPosGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            DateTime baslangic;
            DateTime bitis;

            if (selectedPeriyot == "Haftalık")
            {
                int dayOfWeek = ((int)tarih.DayOfWeek - 1 + 7) % 7;
                baslangic = tarih.AddDays(-dayOfWeek).Date;
                bitis = baslangic.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangic = new DateTime(tarih.Year, tarih.Month, 1);
                bitis = baslangic.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }

            decimal toplamTutar = 0;

            // Each active POS gets the sum of its BankaHareketleri whose block-release time falls
            // in the window and that are not flagged VisaPosCozuldu.
            var query = erp.VisaPoslar
                            .Where(kasa => kasa.SirketKodu == _sirketKodu && kasa.Aktif == true)
                            .OrderBy(ck => ck.PosId)
                            .Select(ck => new
                            {
                                ck.Adi,
                                Tutar = erp.BankaHareketleri
                                           .Where(p => p.VisaPosId == ck.PosId &&
                                                       p.BlokeCozulmeZamani >= baslangic &&
                                                       p.BlokeCozulmeZamani <= bitis &&
                                                       p.VisaPosCozuldu != true)
                                           .Sum(s => s.Tutar)
                            });

            try
            {
                // A POS with no matching movements sums to null, and a null overall sum becomes 0.
                // Any exception here leaves the total at 0.
                toplamTutar = query.Sum(k => k.Tutar) ?? 0m;
            }
            catch
            {
            }

            return ConvertToSelectedCurrency(toplamTutar, currentDovizTuruIndex);
        }
    }
}
