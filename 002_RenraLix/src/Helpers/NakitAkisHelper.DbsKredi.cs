/*
 * Sums cash-flow amounts for the week or calendar month that contains a given date. Two methods
 * total open bank DBS records by DovizTutar, one for Turu 2 and one for Turu 1. A third totals
 * loan installments scaled by an exchange rate. Each method computes the same period bounds, reads
 * rows through erp filtered by _sirketKodu, keeps the rows whose due date falls in the period, and
 * returns the sum through ConvertToSelectedCurrency with currentDovizTuruIndex.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Web;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        /// <summary>
        /// Any selectedPeriyot other than exactly "Haftalık" falls through to the monthly period.
        /// </summary>
        public decimal DbsOdemeGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            decimal toplamOdeme = 0;
            var parsedDate = tarih;

            DateTime baslangicTarihi, bitisTarihi;
            if (selectedPeriyot == "Haftalık")
            {
                // This gives the number of days back to Monday. For Sunday (0) it is (0-1+7)%7 =
                // 6, and for Wednesday (3) it is 2.
                var gun = ((int)parsedDate.DayOfWeek - 1 + 7) % 7;
                baslangicTarihi = parsedDate.AddDays(-gun).Date;
                // The end bound is Sunday at 23:59:59 plus 99 ms. Due dates are cut to .Date
                // before they are compared, so only the day counts and the whole Sunday is
                // included.
                bitisTarihi = baslangicTarihi.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangicTarihi = new DateTime(parsedDate.Year, parsedDate.Month, 1);
                // This gives the last day of the month. For 15 Feb 2024 the start is 1 Feb;
                // AddMonths(1) gives 1 Mar, and AddDays(-1) gives 29 Feb.
                bitisTarihi = baslangicTarihi.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            // The database filter keeps only open records for the company with a positive
            // DovizTutar. Kapandi may be false or null. The due-date window is applied in memory
            // inside the loop.
            var query = erp.BankaDbsKayitlari
            .Where(l => l.SirketKodu == (_sirketKodu ?? _sirketKodu) &&
                       (l.Kapandi != true || l.Kapandi == null) &&
                       l.Turu == 2 &&
                       l.DovizTutar > 0);

            foreach (var data in query)
            {
                // Records with no due date cannot be placed in a period, so they are skipped.
                if (!data.VadeTarihi.HasValue)
                    continue;

                DateTime vadeTarihi = data.VadeTarihi.Value.Date;

                if (vadeTarihi >= baslangicTarihi && vadeTarihi <= bitisTarihi)
                {
                    decimal detayTutar = 0;
                    // Any exception from the cast leaves the amount at 0, and the positive check
                    // below then drops the record.
                    try { detayTutar = (decimal)data.DovizTutar; } catch { }

                    if (detayTutar > 0)
                    {
                        toplamOdeme += detayTutar;
                    }
                }
            }

            // The total is summed in the records' own DovizTutar amounts and converted only once,
            // here.
            return ConvertToSelectedCurrency(toplamOdeme, this.currentDovizTuruIndex);
        }
        /// <summary>
        /// Uses the same period and filter logic as DbsOdemeGetir, but selects records with Turu 1.
        /// </summary>
        public decimal DbsTahsilatGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            decimal toplamTahsilat = 0;
            var parsedDate = tarih;

            DateTime baslangicTarihi, bitisTarihi;
            if (selectedPeriyot == "Haftalık")
            {
                var gun = ((int)parsedDate.DayOfWeek - 1 + 7) % 7;
                baslangicTarihi = parsedDate.AddDays(-gun).Date;
                bitisTarihi = baslangicTarihi.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangicTarihi = new DateTime(parsedDate.Year, parsedDate.Month, 1);
                bitisTarihi = baslangicTarihi.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            var query = erp.BankaDbsKayitlari
            .Where(l => l.SirketKodu == (_sirketKodu ?? _sirketKodu) &&
                       (l.Kapandi != true || l.Kapandi == null) &&
                       l.Turu == 1 &&
                       l.DovizTutar > 0);

            foreach (var data in query)
            {
                if (!data.VadeTarihi.HasValue)
                    continue;

                DateTime vadeTarihi = data.VadeTarihi.Value.Date;

                if (vadeTarihi >= baslangicTarihi && vadeTarihi <= bitisTarihi)
                {
                    decimal detayTutar = 0;
                    try { detayTutar = (decimal)data.DovizTutar; } catch { }

                    if (detayTutar > 0)
                    {
                        toplamTahsilat += detayTutar;
                    }
                }
            }

            return ConvertToSelectedCurrency(toplamTahsilat, this.currentDovizTuruIndex);
        }
        public decimal KrediOdemeGetir(DateTime tarih, string selectedPeriyot = "Haftalık")
        {
            DateTime baslangicTarihi, bitisTarihi;
            if (selectedPeriyot == "Haftalık")
            {
                var gun = ((int)tarih.DayOfWeek - 1 + 7) % 7;
                baslangicTarihi = tarih.AddDays(-gun).Date;
                bitisTarihi = baslangicTarihi.AddDays(6).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }
            else
            {
                baslangicTarihi = new DateTime(tarih.Year, tarih.Month, 1);
                bitisTarihi = baslangicTarihi.AddMonths(1).AddDays(-1).AddHours(23).AddMinutes(59).AddSeconds(59).AddMilliseconds(99);
            }

            decimal toplamKrediTutarı = 0;

            // Payment-plan rows are joined to their loan by KrediId. A loan with DovizTuru above 1
            // uses the AlisKuru of the newest DovizKurlari row for that currency, or 1 if that
            // rate is null. Any other loan uses 1. ToList runs the query before the date
            // filtering.
            var borcluKrediler = (from ck in erp.KrediOdemePlani
                                  from k in erp.Kredi
                                  where ck.SirketKodu == (_sirketKodu ?? _sirketKodu) && ck.Vade != null && ck.KrediId == k.Id
                                  select new
                                  {
                                      KrediId = ck.KrediId,
                                      TaksitTutari = ck.TaksitTutari,
                                      Vade = ck.Vade,
                                      Kur = k.DovizTuru > 1 ? erp.DovizKurlari.Where(ku => ku.DovizTuru == k.DovizTuru).OrderByDescending(ku => ku.Tarih).FirstOrDefault().AlisKuru ?? 1 : 1
                                  }).ToList();

            foreach (var kredi in borcluKrediler)
            {
                // This repeats the Vade null check from the query, so a missing due date cannot
                // reach .Value.
                if (kredi.Vade == null) continue;

                DateTime vade = kredi.Vade.Value.Date;
                if (vade >= baslangicTarihi && vade <= bitisTarihi)
                {
                    try
                    {
                        // A null TaksitTutari counts as 0. For example, an installment of 1000 at
                        // a rate of 32.5 adds 32500.
                        toplamKrediTutarı += kredi.TaksitTutari.GetValueOrDefault() * kredi.Kur;
                    }
                    catch { }
                }
            }

            return ConvertToSelectedCurrency(toplamKrediTutarı, this.currentDovizTuruIndex);
        }
    }
}
