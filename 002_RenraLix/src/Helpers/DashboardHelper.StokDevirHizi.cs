/*
 * Calculates a company's stock turnover for each of the last ten months and for the past year.
 * Costs of active materials, excluding type 4, feed StokDegeriSqldenHesapla, which values stock at
 * a given moment. Net sales are summed per month in one grouped query and looked up by a
 * year*100+month key inside the month loop. The yearly figure divides the year's sales by the
 * stock value at the end of today.
 */
using ErpEntityLibrary;
using RenraLix.Models.Dashboard;
using System;
using System.Data;
using System.Linq;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        /// <summary>
        /// Son 10 aya ait aylık stok devir hızını ve son 1 yıla ait yıllık stok devir hızını hesaplar.
        /// </summary>
        public static StokDevirHiziViewModel StokDevirHiziHesapla(Erp_EntitiyEntities erp, string sirketKodu)
        {
            // If no material costs are found, this model is returned with an empty SonOnAy list
            // and zero rates.
            var sonuc = new StokDevirHiziViewModel();

            var today = DateTime.Today;

            // ── Tüm satır tarihleri ──
            var onAyOnce = new DateTime(today.Year, today.Month, 1).AddMonths(-9); // 10 aylık dönemin ilk ayının başı
            // The last tick of today, so `<=` comparisons include rows timestamped at any time
            // today.
            var bugunSon = today.AddDays(1).AddTicks(-1); // bugünün son anı
            // Starts the day after the same calendar day last year, so the window covers 365 days
            // including today.
            var yillikBas = today.AddYears(-1).AddDays(1); // yıllık hesap için 1 yıl

            // ── 1. Ürün maliyetlerini çek ──
            var malzemeMaliyetleri = erp.Malzemeler
                .Where(m => m.SirketKodu == sirketKodu && m.Aktif == true && m.Turu != 4)
                .Select(m => new { m.MalzemeId, Maliyet = m.FiyatA1 ?? 0m })
                .ToDictionary(m => m.MalzemeId, m => m.Maliyet);

            if (malzemeMaliyetleri.Count == 0)
                return sonuc;

            // ── 2. Son 10 ayın satış hareketlerini ay bazında topla ──
            var tumSatislar = erp.BelgeDetaylari
                .Where(d => d.SirketKodu == sirketKodu
                         && d.Tarih.HasValue
                         && d.Tarih >= onAyOnce
                         && d.Tarih <= bugunSon
                         && d.GirisCikisKodu != 0
                         && SatisTurleri.Contains(d.Turu ?? 0))
                .GroupBy(d => new { Year = d.Tarih.Value.Year, Month = d.Tarih.Value.Month })
                .Select(g => new
                {
                    Year = g.Key.Year,
                    Month = g.Key.Month,
                    SatisNet = g.Sum(x => (decimal?)((x.Net ?? 0) * (decimal)(x.GirisCikisKodu ?? 0) * -1)) ?? 0
                })
                .ToList()
                .ToDictionary(x => x.Year * 100 + x.Month, x => x.SatisNet);

            // ── 3. Aylık devir hızı (son 10 ay) ──
            for (var ay = onAyOnce; ay <= new DateTime(today.Year, today.Month, 1); ay = ay.AddMonths(1))
            {
                // The last tick of the month. For the current month it is clamped below to the end
                // of today.
                var ayBit = ay.AddMonths(1).AddTicks(-1);
                if (ayBit > bugunSon) ayBit = bugunSon;

                // A month with no sales rows leaves satisNet at 0. Month 3 of year Y is looked up
                // as Y*100+3.
                tumSatislar.TryGetValue(ay.Year * 100 + ay.Month, out var satisNet);

                // Aylık stok: ay sonu itibarıyla stok değeri
                var stokAyDeger = StokDegeriSqldenHesapla(erp, sirketKodu, malzemeMaliyetleri, ayBit);
                // A zero or negative stock value yields a rate of 0 instead of dividing by it.
                var stokAyOrtalama = stokAyDeger > 0 ? satisNet / stokAyDeger : 0m;

                // The loop runs from onAyOnce through the first day of the current month, adding
                // exactly ten entries.
                sonuc.SonOnAy.Add(new StokDevirAylikViewModel
                {
                    Yil = ay.Year,
                    Ay = ay.Month,
                    AyAdi = TurkceAyAdiGetir(ay.Year, ay.Month, true),
                    SatisNet = satisNet,
                    StokDegeri = stokAyDeger,
                    DevirHizi = Math.Round(stokAyOrtalama, 2)
                });
            }

            // ── 4. Yıllık stok devir hızı ──
            var yillikSatislar = erp.BelgeDetaylari
                .Where(d => d.SirketKodu == sirketKodu
                         && d.Tarih >= yillikBas && d.Tarih <= bugunSon
                         && d.GirisCikisKodu != 0
                         && SatisTurleri.Contains(d.Turu ?? 0))
                .Sum(d => (decimal?)((d.Net ?? 0) * (decimal)(d.GirisCikisKodu ?? 0) * -1)) ?? 0;

            var yillikStokDeger = StokDegeriSqldenHesapla(erp, sirketKodu, malzemeMaliyetleri, bugunSon);
            // For example, sales of 120000 against stock of 40000 give a rate of 3.00.
            sonuc.DevirHizi = yillikStokDeger > 0 ? Math.Round(yillikSatislar / yillikStokDeger, 2) : 0;
            // The rate is converted to days of stock: 365 / 3.00 = 121.67. A zero rate gives 0
            // days.
            sonuc.StokDevirSuresiGun = sonuc.DevirHizi > 0 ? Math.Round(365m / sonuc.DevirHizi, 2) : 0;

            return sonuc;
        }
    }
}
