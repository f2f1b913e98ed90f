using ErpEntityLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenraLix.Models;
using RenraLix.Models.Invoice;

namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {

        /// <summary>
        /// Groups filtered lines by year and month in one query and sums purchases and sales
        /// separately per month. Lines with no Tarih are dropped. Null Net or GirisCikisKodu counts
        /// as zero, so such a line adds nothing. Sales are sign-flipped so outgoing lines come out
        /// positive: Net 100 with code -1 gives 100. The decimal? cast with ?? 0 makes a month with
        /// no matching lines yield 0. Ordering is by month only, so equal months of different years
        /// keep no set order.
        /// </summary>
        private static List<AylikNetToplamDto> AylikSatisAlisOlusturSql(IQueryable<BelgeDetaylari> detaySorgu)
        {
            // 1. Veriyi aylık olarak grupla
            var aylikVeri = detaySorgu
                .Where(d => d.Tarih.HasValue)
                .GroupBy(d => new { Year = d.Tarih.Value.Year, Month = d.Tarih.Value.Month })
                .Select(g => new
                {
                    Year = g.Key.Year,
                    Month = g.Key.Month,

                    // 2. Alış Hesabı: Turu, AlisTurleri dizisinde olanları al, Net*GirisCikisKodu topla
                    ToplamNetAlis = g
                        .Where(x => AlisTurleri.Contains(x.Turu ?? 0)) // Tür Filtresi
                        .Sum(x => (decimal?)(
                            (x.Net ?? 0) *
                            (x.GirisCikisKodu ?? 0) // 1 (Giriş) ise Pozitif, -1 (Çıkış) ise Negatif
                        )) ?? 0,

                    // 3. Satış Hesabı: Turu, SatisTurleri dizisinde olanları al, Ters İşaretle
                    ToplamNetSatis = g
                        .Where(x => SatisTurleri.Contains(x.Turu ?? 0)) // Tür Filtresi
                        .Sum(x => (decimal?)(
                            (x.Net ?? 0) *
                            (x.GirisCikisKodu ?? 0) *
                            -1 // Satış belgeleri Çıkış olduğu için bunu ters çeviriyoruz
                        )) ?? 0
                })
                .OrderBy(x => x.Month)
                .ToList();

            // 4. DTO'ya dönüştür
            return aylikVeri.Select(x => new AylikNetToplamDto
            {
                Ay = x.Month,
                AyAdi = TurkceAyAdiGetir(x.Year, x.Month, false),
                ToplamNetAlis = x.ToplamNetAlis,
                ToplamNetSatis = x.ToplamNetSatis
            }).ToList();
        }
    }
}
