/*
 * Builds monthly dashboard summaries for one company over an inclusive date range: one from
 * document detail rows split into income and expense, one from outgoing and incoming e-invoice net
 * amounts. Each method filters and groups by year and month in the database query, then shapes the
 * results in memory into DTOs ordered by year and then month. Months with no matching rows are
 * left out rather than returned as zeros.
 */
using ErpEntityLibrary;
using RenraLix.Models.Invoice;
using System;
using System.Collections.Generic;
using System.Linq;
using static RenraLix.Helpers.DashboardHelper;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Rows of type 9 count as income and type 4 as expense, and rows whose GirisCikisKodu is 0
        /// are excluded. Casting Net to decimal? with ?? 0 turns a month that has only one of the
        /// two types into 0 for the missing side instead of a null.
        /// </summary>
        private static List<AylikHizmetToplamDto> GelirGiderOlustur(ErpEntityLibrary.Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis)
        {

            var rawData = erp.BelgeDetaylari
                .Where(b => b.Tarih.HasValue && b.Tarih >= baslangic && b.Tarih <= bitis &&
                            b.SirketKodu == sirketKodu &&
                            (b.Turu == 4 || b.Turu == 9) &&
                            b.GirisCikisKodu != 0)
                .GroupBy(b => new { b.Tarih.Value.Year, b.Tarih.Value.Month })
                .Select(g => new
                {
                    Year = g.Key.Year,
                    Month = g.Key.Month,
                    ToplamNetGelir = g.Where(x => x.Turu == 9).Sum(x => (decimal?)x.Net) ?? 0,
                    ToplamNetGider = g.Where(x => x.Turu == 4).Sum(x => (decimal?)x.Net) ?? 0
                })
                .OrderBy(x => x.Year)
                .ThenBy(x => x.Month)
                .ToList();

            // Ay keeps only the month number and the year survives only in the AyAdi label, so a
            // range spanning two years gives repeated Ay values that are told apart only by their
            // order.
            var aylar = rawData.Select(x => new AylikHizmetToplamDto
            {
                Ay = x.Month,
                AyAdi = TurkceAyAdiGetir(x.Year, x.Month, false),
                ToplamNetGelir = x.ToplamNetGelir,
                ToplamNetGider = x.ToplamNetGider
            }).ToList();

            return aylar;
        }

        /// <summary>
        /// Only incoming invoices are restricted to TRY, while outgoing ones are summed in every
        /// currency. A missing TaxExclusiveAmount counts as 0.
        /// </summary>
        private static List<FaturaAyOzetiDto> EFaturaOzetiOlustur(ErpEntityLibrary.Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis)
        {

            // Giden E-Fatura
            var gidenFaturalar = erp.Efaturalar
                .Where(e => e.SirketKodu == sirketKodu &&
                            e.IssueDate != null &&
                            e.IssueDate >= baslangic &&
                            e.IssueDate <= bitis)
                .GroupBy(e => new { Yil = e.IssueDate.Value.Year, Ay = e.IssueDate.Value.Month })
                .Select(g => new
                {
                    g.Key.Yil,
                    g.Key.Ay,
                    ToplamGidenNetTutar = g.Sum(x => (decimal?)(x.TaxExclusiveAmount ?? 0)) ?? 0
                })
                .ToList();

            // Gelen E-Fatura
            var gelenFaturalar = erp.EfaturalarGelen
                .Where(e => e.SirketKodu == sirketKodu &&
                            e.IssueDate != null &&
                            e.IssueDate >= baslangic &&
                            e.IssueDate <= bitis &&
                            e.CurrencyCode == "TRY")
                .GroupBy(e => new { Yil = e.IssueDate.Value.Year, Ay = e.IssueDate.Value.Month })
                .Select(g => new
                {
                    g.Key.Yil,
                    g.Key.Ay,
                    ToplamGelenNetTutar = g.Sum(x => (decimal?)(x.TaxExclusiveAmount ?? 0)) ?? 0
                })
                .ToList();

            // Ay bazlı birleştir
            var dictionary = new Dictionary<int, FaturaAyOzetiDto>();

            foreach (var g in gidenFaturalar)
            {
                // Year times 100 plus month gives one key per year and month because a month never
                // exceeds 12, so year 7 and month 3 give 703.
                int key = g.Yil * 100 + g.Ay;
                dictionary[key] = new FaturaAyOzetiDto
                {
                    Yil = g.Yil,
                    Ay = g.Ay,
                    ToplamGidenNetTutar = g.ToplamGidenNetTutar,
                    ToplamGelenNetTutar = 0
                };
            }

            foreach (var g in gelenFaturalar)
            {
                int key = g.Yil * 100 + g.Ay;
                // Each key appears at most once per list because both were grouped, so an incoming
                // total either fills a month already created by the outgoing loop or starts a new
                // month with outgoing set to 0.
                if (dictionary.TryGetValue(key, out var dto))
                {
                    dto.ToplamGelenNetTutar = g.ToplamGelenNetTutar;
                }
                else
                {
                    dictionary[key] = new FaturaAyOzetiDto
                    {
                        Yil = g.Yil,
                        Ay = g.Ay,
                        ToplamGidenNetTutar = 0,
                        ToplamGelenNetTutar = g.ToplamGelenNetTutar
                    };
                }
            }

            // Dictionary enumeration order is not guaranteed, so the result is sorted explicitly.
            return dictionary.Values.OrderBy(x => x.Yil).ThenBy(x => x.Ay).ToList();
        }
    }
}
