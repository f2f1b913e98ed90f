/*
 * Builds summary rows for a cash-flow table that covers twelve monthly or weekly periods, along
 * with the helpers that total actual amounts for those periods. The balance row nets budgeted
 * collections against budgeted payments for each period and shows them as a running total. The two
 * difference rows take actual amounts, gathered by calling a fixed set of per-date source methods,
 * and subtract them from the budgeted collections or the budgeted payments. Periods count from the
 * first day of the current month when selectedPeriyot is "Aylık", and otherwise from the Monday of
 * the current week; period 0 stands for all twelve periods together. Each row method converts its
 * results with ConvertToSelectedCurrency and the shared currentDovizTuruIndex, and returns an
 * anonymous object with the columns K, K1, Kalem, B1, Y1 to Y12, T, Total_Yuzde and RowType.
 */
using System;
using System.Collections.Generic;
using ErpEntityLibrary;

namespace RenraLix.Helpers
{
    public partial class NakitAkisHelper
    {
        /// <summary>
        /// Produces the budget balance row, in which each Y column is cumulative rather than per
        /// period. It calls GetButceToplamTutariRaw twice for each of periods 1 to 12, once for
        /// "Tahsilat" and once for "Odeme". The raw net values are summed before any currency
        /// conversion, so each running total is converted once and not assembled from already
        /// converted pieces.
        /// </summary>
        private object CreateButceDengesiSatiri(string kalem, List<ButceOdemeTahsilatTahminleri> hedefler, string selectedPeriyot, string rowType = "BudgetBalance")
        {
            // gen accumulates the twelve period nets. The total column is therefore built from the
            // periods themselves, unlike the difference rows, which ask GetButceToplamTutariRaw
            // for period 0.
            decimal gen = 0;
            // A period net is budgeted collection minus budgeted payment. For example, 100
            // budgeted in and 40 budgeted out in period 1 gives p1 = 60, and a period whose
            // payments exceed its collections gives a negative net.
            decimal p1 = GetButceToplamTutariRaw(hedefler, 1, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 1, "Odeme", selectedPeriyot);
            gen += p1;
            decimal p2 = GetButceToplamTutariRaw(hedefler, 2, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 2, "Odeme", selectedPeriyot);
            gen += p2;
            decimal p3 = GetButceToplamTutariRaw(hedefler, 3, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 3, "Odeme", selectedPeriyot);
            gen += p3;
            decimal p4 = GetButceToplamTutariRaw(hedefler, 4, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 4, "Odeme", selectedPeriyot);
            gen += p4;
            decimal p5 = GetButceToplamTutariRaw(hedefler, 5, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 5, "Odeme", selectedPeriyot);
            gen += p5;
            decimal p6 = GetButceToplamTutariRaw(hedefler, 6, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 6, "Odeme", selectedPeriyot);
            gen += p6;
            decimal p7 = GetButceToplamTutariRaw(hedefler, 7, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 7, "Odeme", selectedPeriyot);
            gen += p7;
            decimal p8 = GetButceToplamTutariRaw(hedefler, 8, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 8, "Odeme", selectedPeriyot);
            gen += p8;
            decimal p9 = GetButceToplamTutariRaw(hedefler, 9, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 9, "Odeme", selectedPeriyot);
            gen += p9;
            decimal p10 = GetButceToplamTutariRaw(hedefler, 10, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 10, "Odeme", selectedPeriyot);
            gen += p10;
            decimal p11 = GetButceToplamTutariRaw(hedefler, 11, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 11, "Odeme", selectedPeriyot);
            gen += p11;
            decimal p12 = GetButceToplamTutariRaw(hedefler, 12, "Tahsilat", selectedPeriyot) - GetButceToplamTutariRaw(hedefler, 12, "Odeme", selectedPeriyot);
            gen += p12;
            decimal p1_conv = ConvertToSelectedCurrency(p1, this.currentDovizTuruIndex);
            decimal p2_conv = ConvertToSelectedCurrency(p2, this.currentDovizTuruIndex);
            decimal p3_conv = ConvertToSelectedCurrency(p3, this.currentDovizTuruIndex);
            decimal p4_conv = ConvertToSelectedCurrency(p4, this.currentDovizTuruIndex);
            decimal p5_conv = ConvertToSelectedCurrency(p5, this.currentDovizTuruIndex);
            decimal p6_conv = ConvertToSelectedCurrency(p6, this.currentDovizTuruIndex);
            decimal p7_conv = ConvertToSelectedCurrency(p7, this.currentDovizTuruIndex);
            decimal p8_conv = ConvertToSelectedCurrency(p8, this.currentDovizTuruIndex);
            decimal p9_conv = ConvertToSelectedCurrency(p9, this.currentDovizTuruIndex);
            decimal p10_conv = ConvertToSelectedCurrency(p10, this.currentDovizTuruIndex);
            decimal p11_conv = ConvertToSelectedCurrency(p11, this.currentDovizTuruIndex);
            decimal p12_conv = ConvertToSelectedCurrency(p12, this.currentDovizTuruIndex);
            // gen adds up the same twelve nets as limit12, so T and Y12 receive the same raw
            // input.
            decimal gen_conv = ConvertToSelectedCurrency(gen, this.currentDovizTuruIndex);
            // limitN is the sum of the nets for periods 1 through N, a running balance. With p1 =
            // 60, p2 = -30 and p3 = 50, the values are limit1 = 60, limit2 = 30 and limit3 = 80.
            decimal limit1 = p1;
            decimal limit2 = p1 + p2;
            decimal limit3 = p1 + p2 + p3;
            decimal limit4 = p1 + p2 + p3 + p4;
            decimal limit5 = p1 + p2 + p3 + p4 + p5;
            decimal limit6 = p1 + p2 + p3 + p4 + p5 + p6;
            decimal limit7 = p1 + p2 + p3 + p4 + p5 + p6 + p7;
            decimal limit8 = p1 + p2 + p3 + p4 + p5 + p6 + p7 + p8;
            decimal limit9 = p1 + p2 + p3 + p4 + p5 + p6 + p7 + p8 + p9;
            decimal limit10 = p1 + p2 + p3 + p4 + p5 + p6 + p7 + p8 + p9 + p10;
            decimal limit11 = p1 + p2 + p3 + p4 + p5 + p6 + p7 + p8 + p9 + p10 + p11;
            decimal limit12 = p1 + p2 + p3 + p4 + p5 + p6 + p7 + p8 + p9 + p10 + p11 + p12;
            // Conversion happens after accumulation, so each cumulative figure goes through
            // ConvertToSelectedCurrency exactly once.
            decimal limit1_conv = ConvertToSelectedCurrency(limit1, this.currentDovizTuruIndex);
            decimal limit2_conv = ConvertToSelectedCurrency(limit2, this.currentDovizTuruIndex);
            decimal limit3_conv = ConvertToSelectedCurrency(limit3, this.currentDovizTuruIndex);
            decimal limit4_conv = ConvertToSelectedCurrency(limit4, this.currentDovizTuruIndex);
            decimal limit5_conv = ConvertToSelectedCurrency(limit5, this.currentDovizTuruIndex);
            decimal limit6_conv = ConvertToSelectedCurrency(limit6, this.currentDovizTuruIndex);
            decimal limit7_conv = ConvertToSelectedCurrency(limit7, this.currentDovizTuruIndex);
            decimal limit8_conv = ConvertToSelectedCurrency(limit8, this.currentDovizTuruIndex);
            decimal limit9_conv = ConvertToSelectedCurrency(limit9, this.currentDovizTuruIndex);
            decimal limit10_conv = ConvertToSelectedCurrency(limit10, this.currentDovizTuruIndex);
            decimal limit11_conv = ConvertToSelectedCurrency(limit11, this.currentDovizTuruIndex);
            decimal limit12_conv = ConvertToSelectedCurrency(limit12, this.currentDovizTuruIndex);
            // The row is returned as object. Whatever reads it has to locate Y1 to Y12 and T by
            // name. In this row, zero stays a plain decimal 0 and is not turned into null.
            return new { K = "", K1 = "", Kalem = kalem, B1 = (decimal?)null, Y1 = limit1_conv, Y2 = limit2_conv, Y3 = limit3_conv, Y4 = limit4_conv, Y5 = limit5_conv, Y6 = limit6_conv, Y7 = limit7_conv, Y8 = limit8_conv, Y9 = limit9_conv, Y10 = limit10_conv, Y11 = limit11_conv, Y12 = limit12_conv, T = gen_conv, Total_Yuzde = false, RowType = rowType };
        }

        /// <summary>
        /// Produces the collection difference row. For each period it takes the budgeted "Tahsilat"
        /// total, subtracts the actual collections from the sources listed below, and converts the
        /// difference once.
        /// </summary>
        private object CreateGelirFarkiSatiri(string kalem, List<ButceOdemeTahsilatTahminleri> hedefler, string selectedPeriyot, string rowType = "Difference")
        {
            // There are seven collection sources, and each lambda captures selectedPeriyot, so
            // GetRealDataToplamTutariRaw only has to supply a date. Adding a source to this array
            // includes it in every period and in the total.
            Func<DateTime, decimal>[] tahsilatDataMethods = new Func<DateTime, decimal>[]
            {
                tarih => MCekGetir(tarih, selectedPeriyot), tarih => MSenGetir(tarih, selectedPeriyot), tarih => VisaPosGetir(tarih, selectedPeriyot), tarih => PlanliTahsilatGetir(tarih, selectedPeriyot), tarih => PlanliFaturaTahsilatiGetir(tarih, selectedPeriyot), tarih => DbsTahsilatGetir(tarih, selectedPeriyot),
                tarih => FinansalTahsilatPlanlariGetir(tarih, selectedPeriyot)
            };
            // Budget and actual amounts are subtracted in raw form and only the difference is
            // converted. For example, a budget of 500 against actuals of 420 gives 80 before
            // conversion.
            decimal p1_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 1, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 1, selectedPeriyot), currentDovizTuruIndex);
            decimal p2_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 2, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 2, selectedPeriyot), currentDovizTuruIndex);
            decimal p3_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 3, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 3, selectedPeriyot), currentDovizTuruIndex);
            decimal p4_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 4, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 4, selectedPeriyot), currentDovizTuruIndex);
            decimal p5_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 5, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 5, selectedPeriyot), currentDovizTuruIndex);
            decimal p6_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 6, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 6, selectedPeriyot), currentDovizTuruIndex);
            decimal p7_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 7, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 7, selectedPeriyot), currentDovizTuruIndex);
            decimal p8_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 8, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 8, selectedPeriyot), currentDovizTuruIndex);
            decimal p9_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 9, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 9, selectedPeriyot), currentDovizTuruIndex);
            decimal p10_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 10, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 10, selectedPeriyot), currentDovizTuruIndex);
            decimal p11_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 11, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 11, selectedPeriyot), currentDovizTuruIndex);
            decimal p12_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 12, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 12, selectedPeriyot), currentDovizTuruIndex);
            // Period 0 asks both sides for their all-period figure. On the actual side this adds
            // up twelve periods, calling each of the seven sources once per period, which is 84
            // calls.
            decimal gen_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 0, "Tahsilat", selectedPeriyot) - GetRealDataToplamTutariRaw(tahsilatDataMethods, 0, selectedPeriyot), currentDovizTuruIndex);
            // A difference that converts to exactly zero is emitted as null. For example, when the
            // budget of 500 meets actuals of 500, the cell stays empty instead of showing 0.
            return new { K = "", K1 = "", Kalem = kalem, B1 = (decimal?)null, Y1 = (decimal?)(p1_conv == 0 ? (decimal?)null : p1_conv), Y2 = (decimal?)(p2_conv == 0 ? (decimal?)null : p2_conv), Y3 = (decimal?)(p3_conv == 0 ? (decimal?)null : p3_conv), Y4 = (decimal?)(p4_conv == 0 ? (decimal?)null : p4_conv), Y5 = (decimal?)(p5_conv == 0 ? (decimal?)null : p5_conv), Y6 = (decimal?)(p6_conv == 0 ? (decimal?)null : p6_conv), Y7 = (decimal?)(p7_conv == 0 ? (decimal?)null : p7_conv), Y8 = (decimal?)(p8_conv == 0 ? (decimal?)null : p8_conv), Y9 = (decimal?)(p9_conv == 0 ? (decimal?)null : p9_conv), Y10 = (decimal?)(p10_conv == 0 ? (decimal?)null : p10_conv), Y11 = (decimal?)(p11_conv == 0 ? (decimal?)null : p11_conv), Y12 = (decimal?)(p12_conv == 0 ? (decimal?)null : p12_conv), T = (decimal?)(gen_conv == 0 ? (decimal?)null : gen_conv), Total_Yuzde = false, RowType = rowType };
        }

        /// <summary>
        /// Produces the payment difference row. It mirrors the collection row, but uses the
        /// budgeted "Odeme" totals and subtracts actual payments.
        /// </summary>
        private object CreateGiderFarkiSatiri(string kalem, List<ButceOdemeTahsilatTahminleri> hedefler, string selectedPeriyot, string rowType = "Difference")
        {
            // There are eight payment sources, and each captures selectedPeriyot. For period 0,
            // every one of them is called for each of the twelve periods, which is 96 calls.
            Func<DateTime, decimal>[] odemeDataMethods = new Func<DateTime, decimal>[]
            {
                tarih => BCekGetir(tarih, selectedPeriyot), tarih => BSenGetir(tarih, selectedPeriyot), tarih => KrediOdemeGetir(tarih, selectedPeriyot), tarih => KrediKartiOdemesiGetir(tarih, selectedPeriyot), tarih => PlanliOdemeGetir(tarih, selectedPeriyot), tarih => PlanliFaturaOdemesiGetir(tarih, selectedPeriyot), tarih => DbsOdemeGetir(tarih, selectedPeriyot),
                tarih => FinansalOdemePlanlariGetir(tarih, selectedPeriyot)
            };
            // The budgeted payment minus the actual payment is converted as a single value.
            // Overspending in a period gives a negative result.
            decimal p1_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 1, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 1, selectedPeriyot), currentDovizTuruIndex);
            decimal p2_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 2, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 2, selectedPeriyot), currentDovizTuruIndex);
            decimal p3_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 3, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 3, selectedPeriyot), currentDovizTuruIndex);
            decimal p4_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 4, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 4, selectedPeriyot), currentDovizTuruIndex);
            decimal p5_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 5, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 5, selectedPeriyot), currentDovizTuruIndex);
            decimal p6_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 6, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 6, selectedPeriyot), currentDovizTuruIndex);
            decimal p7_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 7, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 7, selectedPeriyot), currentDovizTuruIndex);
            decimal p8_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 8, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 8, selectedPeriyot), currentDovizTuruIndex);
            decimal p9_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 9, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 9, selectedPeriyot), currentDovizTuruIndex);
            decimal p10_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 10, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 10, selectedPeriyot), currentDovizTuruIndex);
            decimal p11_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 11, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 11, selectedPeriyot), currentDovizTuruIndex);
            decimal p12_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 12, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 12, selectedPeriyot), currentDovizTuruIndex);
            // The total column uses period 0 on both sides, so the actual payments cover all
            // twelve periods starting from the current month or week.
            decimal gen_conv = ConvertToSelectedCurrency(GetButceToplamTutariRaw(hedefler, 0, "Odeme", selectedPeriyot) - GetRealDataToplamTutariRaw(odemeDataMethods, 0, selectedPeriyot), currentDovizTuruIndex);
            // As in the collection row, a cell whose converted difference is exactly zero becomes
            // null, while the rest are kept as nullable decimals.
            return new { K = "", K1 = "", Kalem = kalem, B1 = (decimal?)null, Y1 = (decimal?)(p1_conv == 0 ? (decimal?)null : p1_conv), Y2 = (decimal?)(p2_conv == 0 ? (decimal?)null : p2_conv), Y3 = (decimal?)(p3_conv == 0 ? (decimal?)null : p3_conv), Y4 = (decimal?)(p4_conv == 0 ? (decimal?)null : p4_conv), Y5 = (decimal?)(p5_conv == 0 ? (decimal?)null : p5_conv), Y6 = (decimal?)(p6_conv == 0 ? (decimal?)null : p6_conv), Y7 = (decimal?)(p7_conv == 0 ? (decimal?)null : p7_conv), Y8 = (decimal?)(p8_conv == 0 ? (decimal?)null : p8_conv), Y9 = (decimal?)(p9_conv == 0 ? (decimal?)null : p9_conv), Y10 = (decimal?)(p10_conv == 0 ? (decimal?)null : p10_conv), Y11 = (decimal?)(p11_conv == 0 ? (decimal?)null : p11_conv), Y12 = (decimal?)(p12_conv == 0 ? (decimal?)null : p12_conv), T = (decimal?)(gen_conv == 0 ? (decimal?)null : gen_conv), Total_Yuzde = false, RowType = rowType };
        }

        /// <summary>
        /// Totals the values returned by the given source methods for a single period, or for all
        /// twelve when periyot is 0. The returned sum has been passed through
        /// ConvertToSelectedCurrency, which the Raw variant below does not do.
        /// </summary>
        private decimal GetRealDataToplamTutari(Func<DateTime, decimal>[] dataMethods, int periyot, string selectedPeriyot)
        {
            decimal toplam = 0;
            // Period 0 means the sum over periods 1 to 12, and each period contributes every
            // method's value for that period's start date.
            if (periyot == 0)
            {
                decimal rawToplam = 0;
                int maxPeriods = 12;
                // Any value other than the exact string "Aylık", null included, follows the weekly
                // path.
                if (selectedPeriyot == "Aylık")
                {
                    DateTime bugun = DateTime.Today;
                    // The start date is pinned to day 1 of the current month, so AddMonths never
                    // has to clamp a day, and crossing into the next year works without special
                    // handling.
                    DateTime startDate = new DateTime(bugun.Year, bugun.Month, 1);
                    for (int p = 1; p <= maxPeriods; p++)
                    {
                        DateTime d = startDate.AddMonths(p - 1);
                        foreach (var method in dataMethods) { rawToplam += method(d); }
                    }
                }
                else
                {
                    DateTime bugun = DateTime.Today;
                    // This maps DayOfWeek, where Sunday is 0, to the number of days since Monday.
                    // Adding 7 keeps Sunday non-negative, giving (0 - 1 + 7) % 7 = 6; a Wednesday
                    // gives (3 - 1 + 7) % 7 = 2, which steps back two days to Monday.
                    int dayOfWeek = ((int)bugun.DayOfWeek - 1 + 7) % 7;
                    DateTime startDate = bugun.AddDays(-dayOfWeek).Date;
                    for (int p = 1; p <= maxPeriods; p++)
                    {
                        // Weekly periods are seven days apart starting from this week's Monday.
                        // Period 1 is that Monday and period 12 falls 77 days after it.
                        DateTime d = startDate.AddDays((p - 1) * 7);
                        foreach (var method in dataMethods) { rawToplam += method(d); }
                    }
                }
                // The unconverted values from all sources and periods are added together first,
                // and ConvertToSelectedCurrency is applied to the whole sum.
                return ConvertToSelectedCurrency(rawToplam, currentDovizTuruIndex);
            }
            // For periods other than 0, a single target date is derived from today. A periyot
            // outside 1 to 12 is not rejected; it simply moves the date forward or back by whole
            // months or weeks.
            DateTime today = DateTime.Today;
            DateTime targetDate;
            if (selectedPeriyot == "Aylık")
            {
                // Monthly periods are counted from the first of the current month. Period 1 is
                // this month and period 3 is the first day of the month after next.
                targetDate = (new DateTime(today.Year, today.Month, 1)).AddMonths(periyot - 1);
            }
            else
            {
                // This uses the same Monday-based week start as the total branch, so period N here
                // lands on the same date as iteration N of the loop above.
                int dow = ((int)today.DayOfWeek - 1 + 7) % 7;
                DateTime startOfWeek = today.AddDays(-dow).Date;
                targetDate = startOfWeek.AddDays((periyot - 1) * 7);
            }
            // Each source is called once with the target date, and the results are summed before
            // the single conversion below.
            foreach (var method in dataMethods) { toplam += method(targetDate); }
            return ConvertToSelectedCurrency(toplam, currentDovizTuruIndex);
        }

        /// <summary>
        /// This version follows the same period and date rules as GetRealDataToplamTutari, but it
        /// runs each individual source value through ConvertFromSelectedCurrency and leaves the sum
        /// unconverted. The row builders subtract this result from GetButceToplamTutariRaw and then
        /// apply ConvertToSelectedCurrency once to the difference.
        /// </summary>
        private decimal GetRealDataToplamTutariRaw(Func<DateTime, decimal>[] dataMethods, int periyot, string selectedPeriyot)
        {
            decimal toplam = 0;
            // The all-periods branch walks twelve month starts or twelve Monday-based week starts
            // and adds every method's value for each one.
            if (periyot == 0)
            {
                int maxPeriods = 12;
                if (selectedPeriyot == "Aylık")
                {
                    DateTime bugun = DateTime.Today;
                    DateTime startDate = new DateTime(bugun.Year, bugun.Month, 1);
                    for (int p = 1; p <= maxPeriods; p++)
                    {
                        DateTime d = startDate.AddMonths(p - 1);
                        // The reverse conversion is applied to each value on its own before it is
                        // added, not to the finished sum.
                        foreach (var method in dataMethods) { decimal val = method(d); toplam += ConvertFromSelectedCurrency(val, currentDovizTuruIndex); }
                    }
                }
                else
                {
                    DateTime bugun = DateTime.Today;
                    int dayOfWeek = ((int)bugun.DayOfWeek - 1 + 7) % 7;
                    DateTime startDate = bugun.AddDays(-dayOfWeek).Date;
                    for (int p = 1; p <= maxPeriods; p++)
                    {
                        DateTime d = startDate.AddDays((p - 1) * 7);
                        foreach (var method in dataMethods) { decimal val = method(d); toplam += ConvertFromSelectedCurrency(val, currentDovizTuruIndex); }
                    }
                }
            }
            else
            {
                // For a single period, the target date is found the same way as in the total
                // branch, using the first of the month or this week's Monday plus (periyot - 1)
                // steps.
                DateTime today = DateTime.Today;
                DateTime targetDate;
                if (selectedPeriyot == "Aylık")
                {
                    targetDate = (new DateTime(today.Year, today.Month, 1)).AddMonths(periyot - 1);
                }
                else
                {
                    int dow = ((int)today.DayOfWeek - 1 + 7) % 7;
                    DateTime startOfWeek = today.AddDays(-dow).Date;
                    targetDate = startOfWeek.AddDays((periyot - 1) * 7);
                }
                // Each source is called for the target date, and its value passes through
                // ConvertFromSelectedCurrency before being added.
                foreach (var method in dataMethods) { decimal val = method(targetDate); toplam += ConvertFromSelectedCurrency(val, currentDovizTuruIndex); }
            }
            // The result stays in the form produced by ConvertFromSelectedCurrency, and the caller
            // is responsible for converting it for display.
            return toplam;
        }
    }
}
