/*
 * Computes the value of a company's stock as of a cut-off date. One database query nets each
 * active material's quantity from its dated document lines, excluding materials of type 4 and
 * lines whose entry/exit code is zero. The loop then prices each positive net quantity with the
 * caller's cost map and adds up the results.
 */
using ErpEntityLibrary;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Dashboard hesaplamaları için yardımcı sınıf.
    /// </summary>
    public static partial class DashboardHelper
    {
        /// <summary>
        /// The quantity of each line is multiplied by its entry/exit code, so an amount of 10 with
        /// code 1 and an amount of 4 with code -1 net to 6.
        /// </summary>
        private static decimal StokDegeriSqldenHesapla(
            Erp_EntitiyEntities erp,
            string sirketKodu,
            Dictionary<int, decimal> malzemeMaliyet,
            DateTime sonTarih)
        {
            // Malzeme bazında miktarlar (stok hareketleri)
            var malzemeMiktar = erp.BelgeDetaylari
                .Join(erp.Malzemeler,
                    d => d.MalzemeId,
                    m => m.MalzemeId,
                    (d, m) => new { d, m })
                .Where(h =>
                    h.d.SirketKodu == sirketKodu &&
                    h.m.SirketKodu == sirketKodu &&
                    h.m.Aktif == true &&
                    h.m.Turu != 4 &&
                    h.d.GirisCikisKodu != 0 &&
                    h.d.Tarih.HasValue &&
                    h.d.Tarih <= sonTarih)
                .GroupBy(h => h.d.MalzemeId, h => h.d)
                .Select(g => new
                {
                    MalzemeId = g.Key ?? 0,
                    Miktar = g.Sum(x => (decimal?)((x.AnaMiktari ?? 0m) * (x.GirisCikisKodu ?? 0))) ?? 0m
                })
                .ToList();

            decimal stokDegeri = 0m;
            foreach (var item in malzemeMiktar)
            {
                // A net quantity of zero or below adds nothing, so it cannot lower the total.
                if (item.Miktar <= 0m) continue;
                // A material with no entry in the cost map is skipped rather than raising an
                // error.
                if (!malzemeMaliyet.TryGetValue(item.MalzemeId, out decimal maliyet)) continue;

                // For example, a net quantity of 6 at a cost of 2.5 adds 15.
                stokDegeri += item.Miktar * maliyet;
            }

            return stokDegeri;
        }
    }
}
