/*
 * Builds a financial summary for one company and date range: gross profit is sales minus
 * purchases, expenses are summed from the database, and each figure gets a ratio against sales.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        private static FinansalOzetViewModel FinansalOzetHesapla(decimal satis, decimal alis, Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis)
        {
            // Sums Net over document lines dated within the inclusive range, joined to the same
            // company's materials and filtered by type codes; null Net counts as zero, and the
            // decimal? cast makes an empty match yield 0.
            decimal totalExpenses = (from detay in erp.BelgeDetaylari
                                     join m in erp.Malzemeler on detay.MalzemeId equals m.MalzemeId
                                     where m.SirketKodu == sirketKodu
                                        && m.Turu == 4
                                        && detay.GirisCikisKodu != 0
                                        && (detay.Turu == 1 || detay.Turu == 4)
                                        && detay.SirketKodu == sirketKodu
                                        && detay.Tarih >= baslangic
                                        && detay.Tarih <= bitis
                                     select (decimal?)(detay.Net ?? 0)).Sum().GetValueOrDefault();

            decimal brutKar = satis - alis;
            decimal faaliyetKari = brutKar - totalExpenses;
            // No further deduction is applied. Example: satis 1000, alis 600, expenses 150 give
            // brutKar 400, faaliyetKari 250, netKar 250.
            decimal netKar = faaliyetKari;

            // Every ratio uses satis as its base.
            return new FinansalOzetViewModel
            {
                SatisNet = satis,
                BrutKar = brutKar,
                BrutKarOran = YuzdeOran(brutKar, satis),
                Giderler = totalExpenses,
                GiderlerOran = YuzdeOran(totalExpenses, satis),
                FaaliyetKari = faaliyetKari,
                FaaliyetKariOran = YuzdeOran(faaliyetKari, satis),
                NetKar = netKar,
                NetKarOran = YuzdeOran(netKar, satis)
            };
        }
    }
}
