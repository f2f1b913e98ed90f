/*
 * Builds a same-day sales summary for a restaurant. After authentication supplies the database
 * contexts, one joined query pulls every line of orders opened today into memory. Revenue,
 * quantities, the top ten products by quantity, hourly revenue and per-waiter totals are then
 * computed from that in-memory list. A separate query loads today's unclosed orders per table with
 * their non-treated totals. Any exception is logged and returned as a 400 response.
 */
using System;
using System.Linq;
using System.Web.Http;
using ErpEntityLibrary;
using Serilog;
using RenraLix.Helpers;

namespace RenraLix.Controllers
{
    public partial class RestOrderV1Controller : ApiController
    {
        [HttpGet]
        [Route("RestOrderV1/GetGunlukAnaliz")]
        public IHttpActionResult GetGunlukAnaliz()
        {
            // Authentication has to run first because the result it returns carries both database
            // contexts used below.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            // This runs outside the try, so an authentication failure returns its own error
            // response instead of the generic BadRequest.
            if (!authResult.IsSuccess) return AuthenticationHelper.ToAuthErrorResponse(authResult);

            try
            {
                // Both contexts are disposed when the block exits. Every query is materialized
                // with ToList before the result is built, so disposal does not cut off data that
                // is still needed.
                using (var reservOrderSistem = authResult.ErpSistem)
                using (var erpEntitiy = authResult.Erp)
                {
                    // The date window is half-open and uses the server's local date. An order
                    // opened at 23:59:59 today is included, while one opened at 00:00 tomorrow is
                    // not.
                    var bugun = DateTime.Today;
                    var yarin = bugun.AddDays(1);

                    // Tum adisyon detaylari (bugun acilan adisyonlardaki)
                    var tumDetaylar = erpEntitiy.RestaurantAdisyonDetay
                        .Join(erpEntitiy.RestaurantAdisyonlar,
                            d => d.AdisyonId,
                            a => a.Id,
                            (d, a) => new { Detay = d, Adisyon = a })
                        .Where(x => x.Adisyon.AcilisZaman >= bugun && x.Adisyon.AcilisZaman < yarin)
                        .Select(x => new
                        {
                            AdisyonId = x.Detay.AdisyonId,
                            MalzemeId = x.Detay.MalzemeId,
                            Adi = erpEntitiy.Malzemeler.Where(m => m.MalzemeId == x.Detay.MalzemeId).Select(m => m.Adi).FirstOrDefault() ?? "",
                            Miktar = x.Detay.Miktar ?? 0,
                            Net = x.Detay.Net ?? 0,
                            Genel = x.Detay.Genel ?? 0,
                            IkramEdildi = x.Detay.IkramEdildi ?? false,
                            GarsonId = x.Adisyon.AdisyonAcanKullaniciId ?? 0,
                            GarsonAdi = x.Adisyon.AdisyonAcanKullaniciAdi ?? "",
                            AcilisZaman = x.Adisyon.AcilisZaman,
                            AdisyonKapatildi = x.Adisyon.Kapatildi ?? false
                        })
                        .ToList();

                    // Genel Stats
                    var toplamCiro = tumDetaylar.Where(d => !d.IkramEdildi).Sum(d => d.Net);
                    // This counts distinct orders that have at least one line, so an order with
                    // three lines adds 1. Treated items are included here, unlike the revenue total.
                    var toplamAdisyon = tumDetaylar.Select(d => d.AdisyonId).Distinct().Count();
                    // Quantity counts every line, treated items included. A line with a null
                    // quantity adds 0.
                    var toplamMiktar = tumDetaylar.Sum(d => d.Miktar);

                    // En cok satan urunler (top 10)
                    var urunOzet = tumDetaylar
                        .GroupBy(d => d.Adi)
                        .Select(g => new { Urun = g.Key, Adet = g.Sum(x => x.Miktar), Ciro = g.Sum(x => x.Net) })
                        .OrderByDescending(x => x.Adet)
                        .Take(10)
                        .ToList();

                    // Saatlik dagilim
                    var saatlikDagilim = tumDetaylar
                        .Where(d => !d.IkramEdildi)
                        .GroupBy(d => d.AcilisZaman.Value.Hour)
                        .ToDictionary(g => g.Key, g => g.Sum(x => (double)x.Net));

                    // Bugunku saatlik slots
                    var hourSlots = new[] { 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 0, 1, 2, 3 };
                    // The fallback of 1.0 applies only when there is no non-treated revenue today.
                    // In that case every hour has 0 revenue, so every percentage comes out as 0.
                    var maxHourly = saatlikDagilim.Values.Any() ? saatlikDagilim.Values.Max() : 1.0;
                    // Twenty fixed slots run from 08 through 23 and then 00 through 03. Revenue in
                    // hours 4 to 7 is present in saatlikDagilim but gets no slot in the output.
                    var hourlyCounts = hourSlots.Select(h =>
                    {
                        // An hour with no non-treated sales gets 0 revenue instead of a missing
                        // key.
                        var ciro = saatlikDagilim.ContainsKey(h) ? saatlikDagilim[h] : 0.0;
                        // The label pads the hour to two digits, so 8 becomes "08:00". The
                        // percentage is relative to the busiest hour and truncated by the int
                        // cast. For example, 333 against a peak of 500 gives 66.6, which becomes
                        // 66.
                        return new
                        {
                            HourLabel = h.ToString("D2") + ":00",
                            Ciro = ciro,
                            Yuzde = maxHourly > 0 ? (int)(ciro / maxHourly * 100) : 0
                        };
                    }).ToList();

                    // Garson ozetleri
                    var garsonOzet = tumDetaylar
                        .Where(d => d.GarsonId > 0)
                        .GroupBy(d => d.GarsonAdi)
                        .Select(g => new
                        {
                            GarsonAdi = g.Key,
                            ToplamAdet = (int)g.Sum(x => x.Miktar),
                            ToplamCiro = g.Sum(x => x.Net),
                            Islemler = g.Count()
                        })
                        .OrderByDescending(x => x.ToplamCiro)
                        .ToList();

                    // Masa bazli acik adisyonlar
                    var acikMasalar = erpEntitiy.RestaurantAdisyonlar
                        .Join(erpEntitiy.RestaurantMasalar,
                            a => a.MasaId,
                            m => m.Id,
                            (a, m) => new { Adisyon = a, Masa = m })
                        .Where(x => x.Adisyon.Kapatildi != true && x.Adisyon.AcilisZaman >= bugun)
                        .Select(x => new
                        {
                            MasaAdi = x.Masa.Adi,
                            Toplam = erpEntitiy.RestaurantAdisyonDetay
                                .Where(d => d.AdisyonId == x.Adisyon.Id && d.IkramEdildi != true)
                                .Sum(d => d.Net) ?? 0,
                            AdisyonYazildi = x.Adisyon.AdisyonYazildi ?? false,
                            KisiSayisi = x.Adisyon.KisiSayisi ?? 0
                        })
                        .ToList();

                    // Aktif adisyonlar ozeti
                    var aktifAdisyonToplam = acikMasalar.Sum(a => a.Toplam);
                    // Only open orders with a positive non-treated total are counted here. Orders
                    // with no lines, or only treated lines, still count toward AktifMasaSayisi.
                    var aktifAdisyonSayisi = acikMasalar.Count(a => a.Toplam > 0);

                    // The anonymous object is serialized as the response body. Revenue values are
                    // rounded to 2 decimals and total quantity to 1 decimal.
                    return Ok(new
                    {
                        ToplamCiro = Math.Round(toplamCiro, 2),
                        ToplamAdisyon = toplamAdisyon,
                        ToplamMiktar = Math.Round(toplamMiktar, 1),
                        UrunOzet = urunOzet,
                        HourlyCounts = hourlyCounts,
                        GarsonOzet = garsonOzet,
                        AktifAdisyonToplam = Math.Round((double)aktifAdisyonToplam, 2),
                        AktifAdisyonSayisi = Math.Round((double)aktifAdisyonSayisi, 2),
                        AktifKalan = Math.Round((double)(aktifAdisyonToplam - aktifAdisyonSayisi), 2),
                        AktifMasaSayisi = acikMasalar.Count,
                        AktifKisiSayisi = acikMasalar.Sum(x => x.KisiSayisi)
                    });
                }
            }
            catch (Exception ex)
            {
                // Logging is wrapped in its own try so that a failing logger cannot stop the error
                // response from being returned.
                try { Serilog.Log.Error(ex, "RestOrderV1Controller GetGunlukAnaliz Hata"); } catch { }
                // The exception message is sent back to the caller as the text of a 400 response.
                return BadRequest("Hata: " + ex.Message);
            }
        }
    }
}
