/*
 * Shared helpers of the dashboard partial class turn one company's ERP records into per-currency
 * totals, flat period rows and percentages. DovizKurlariSozlukGetir builds the rate dictionary
 * that KrediToplamBatch needs. KrediToplamBatch sums the unpaid part of each open credit through
 * DovizToplamaEkle. DovizToplamaEkle keeps USD and EUR apart and folds every other code into the
 * TL total, converting non-TL codes with DigerDoviziTlCevir. DonemDetaySatirlariGetir loads a date
 * range of document lines into DonemDetaySatir rows, alongside type-code arrays and YuzdeOran for
 * ratios.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Runtime.Remoting.Contexts;
using System.Data.Entity.Infrastructure.Design;
using System.Data.Entity.ModelConfiguration.Conventions;
using RenraLix.Models;
using RenraLix.Models.Dashboard;
using System.Data.Entity.Validation;
using ErpEntityLibrary;
using RenraLix.Controllers;
using RenraLix.Models.Invoice;
using System.Security.Principal;


namespace RenraLix.Helpers
{
    public static partial class DashboardHelper
    {
        private static readonly short[] AktifCekSenetDurumlari = { 0, 1, 2, 3, 4, 5, 6, 7 };

        /// <summary>
        /// Index 0 is empty so a month number 1 to 12, as from DateTime.Month, indexes the name
        /// directly; 3 gives Mart.
        /// </summary>
        private static readonly string[] TurkceAyAdlari = new[]
        {
            "", "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık"
        };

        /// <summary>
        /// Same indexing with the short forms; 3 gives Mar.
        /// </summary>
        private static readonly string[] TurkceAyAdlariKisa = new[]
        {
            "", "Oca", "Şub", "Mar", "Nis", "May", "Haz", "Tem", "Ağu", "Eyl", "Eki", "Kas", "Ara"
        };

        // Krediler toplami; kapanmamis kredilerin kalan tutari (tutar - odenen) doviz turune gore toplanir.
        // Toplu sorgu + dictionary ile hesaplanir.
        private static DashboardDovizToplamlari KrediToplamBatch(Erp_EntitiyEntities erp, string sirketKodu, Dictionary<int, decimal> dovizKurlari)
        {
            var sonuc = new DashboardDovizToplamlari();

            // A null Kapandi counts as open, because the filter is != true rather than == false.
            var krediRows = erp.Kredi
                .Where(k => k.SirketKodu == sirketKodu && k.Kapandi != true)
                .Select(k => new { k.Id, k.Tutar, k.DovizTuru })
                .ToList();

            // With no open credits the payment query is skipped and every total stays zero.
            if (krediRows.Count == 0)
            {
                return sonuc;
            }

            var krediIdler = krediRows.Select(k => k.Id).ToList();

            // One grouped query sums payments for all loaded credits at once; a null OdenenTutar
            // adds 0, and the nullable cast with ?? 0m keeps a null SQL sum from failing.
            var odenenRows = erp.KrediOdemePlani
                .Where(t => t.KrediId.HasValue && krediIdler.Contains(t.KrediId.Value))
                .GroupBy(t => t.KrediId.Value)
                .Select(g => new
                {
                    KrediId = g.Key,
                    Odenen = g.Sum(x => (decimal?)(x.OdenenTutar ?? 0m)) ?? 0m
                })
                .ToList();

            var odemeDict = odenenRows.ToDictionary(x => x.KrediId, x => x.Odenen);

            foreach (var row in krediRows)
            {
                // Credits with no payment-plan rows have no dictionary entry and count as nothing
                // paid.
                var odenen = odemeDict.TryGetValue(row.Id, out var o) ? o : 0m;
                var kalan = (row.Tutar ?? 0) - odenen;
                // Overpayment is clamped: Tutar 1000 with 1200 paid adds 0, not -200; a null Tutar
                // counts as 0.
                if (kalan < 0) { kalan = 0; }
                DovizToplamaEkle(sonuc, row.DovizTuru, kalan, dovizKurlari);
            }

            return sonuc;
        }


        // USD ve EUR kendi toplamlarina, TL ve diger para birimleri TL karsiligi olarak TL toplamina eklenir
        private static void DovizToplamaEkle(DashboardDovizToplamlari hedef, int? dovizTuru, decimal tutar, Dictionary<int, decimal> dovizKurlari)
        {
            // A missing currency code is treated as TL.
            var tur = dovizTuru ?? (int)GenelDovizTuru.TL;

            switch (tur)
            {
                case (int)GenelDovizTuru.USD:
                    hedef.Usd += tutar;
                    break;
                case (int)GenelDovizTuru.EUR:
                    hedef.Eur += tutar;
                    break;
                case (int)GenelDovizTuru.TL:
                    hedef.Try += tutar;
                    break;
                default:
                    // Codes other than 1, 2 and 3 land here and are added to Try as TL; 50 at rate
                    // 30 adds 1500.
                    hedef.Try += DigerDoviziTlCevir(tur, tutar, dovizKurlari);
                    break;
            }
        }

        private static decimal DigerDoviziTlCevir(int dovizTuru, decimal tutar, Dictionary<int, decimal> dovizKurlari)
        {
            if (tutar == 0)
            {
                return 0;
            }

            // A missing or non-positive rate falls back to 1, so the amount is added unconverted
            // rather than dropped; 100 with rate 0 stays 100.
            if (!dovizKurlari.TryGetValue(dovizTuru, out var kur) || kur <= 0)
            {
                kur = 1;
            }

            return tutar * kur;
        }

        // DovizKurlari sozlugu: DovizTuru -> SatisKuru (en yeni kayittan).
        private static Dictionary<int, decimal> DovizKurlariSozlukGetir(Erp_EntitiyEntities erp, string sirketKodu)
        {
            // Rows without a currency code are ignored; each remaining code keeps the SatisKuru of
            // its record with the latest Tarih, and a null SatisKuru on that record gives 1.
            return erp.DovizKurlari
                .Where(d => d.SirketKodu == sirketKodu && d.DovizTuru != null)
                .GroupBy(d => d.DovizTuru.Value)
                .ToDictionary(
                    g => g.Key,
                    g => g.OrderByDescending(x => x.Tarih)
                          .Select(x => x.SatisKuru ?? 1m)
                          .FirstOrDefault());
        }

        // Bankanin hesap doviz turune gore TL bakiyesini degil, hesabin kendi ana para birimi ustunden alir
        private static decimal BankaTicariBakiyeFromOzet(BankaBakiyeOzet ozet, int? hesapDovizTuru)
        {
            var tur = hesapDovizTuru ?? (int)GenelDovizTuru.TL;

            if (tur == (int)GenelDovizTuru.USD || tur == (int)GenelDovizTuru.EUR)
            {
                // A zero foreign balance falls back to the TL figure: BakiyeDoviz 0 with BakiyeTry
                // 5000 returns 5000.
                return ozet.BakiyeDoviz != 0 ? ozet.BakiyeDoviz : ozet.BakiyeTry;
            }

            // TL and every other currency code use the TL balance.
            return ozet.BakiyeTry;
        }

        private static DashboardVarlikKartiViewModel YeniKart(string kod, string baslik, DashboardDovizToplamlari tutarlar)
        {
            return new DashboardVarlikKartiViewModel
            {
                Kod = kod,
                Baslik = baslik,
                Tutarlar = tutarlar
            };
        }

        /// <summary>
        /// An amount summed under one Tur and DovizTuru pair.
        /// </summary>
        private sealed class CekSenetGrupOzet
        {
            public int Tur { get; set; }
            public int? DovizTuru { get; set; }
            public decimal ToplamTutar { get; set; }
        }


        /// <summary>
        /// Two balances of one account; BankaTicariBakiyeFromOzet picks between them by the account
        /// currency.
        /// </summary>
        private sealed class BankaBakiyeOzet
        {
            public decimal BakiyeTry { get; set; }
            public decimal BakiyeDoviz { get; set; }
        }

        /// <summary>Currency codes of the totals (Dovizturleri.DovizTuru).</summary>
        private enum GenelDovizTuru
        {
            /// <summary>
            /// The value 1 is also the default DovizTuru that DonemDetaySatirlariGetir gives lines
            /// without a code.
            /// </summary>
            TL = 1,
            USD = 2,
            EUR = 3
        }

        /// <summary>
        /// The company's document lines dated in [baslangic, bitis] with a non-zero GirisCikisKodu,
        /// with the item's category and type and the document's account. Null codes and rates count
        /// as 1 for the currency, 0 for the type and the amounts.
        /// </summary>
        private static List<DonemDetaySatir> DonemDetaySatirlariGetir(Erp_EntitiyEntities erp, string sirketKodu, DateTime baslangic, DateTime bitis)
        {
            // The two left joins keep lines whose item or document is missing; their Kategorikodu,
            // MalzemeTuru and CariId then come back null. Tarih.Value is safe because the range
            // test already excludes null dates. Rows are materialized first, so the null defaults
            // are applied in memory.
            return (from d in erp.BelgeDetaylari
                    where d.SirketKodu == sirketKodu && d.GirisCikisKodu != 0 && d.Tarih >= baslangic && d.Tarih <= bitis
                    join m in erp.Malzemeler on d.MalzemeId equals (int?)m.MalzemeId into malzemeler
                    from m in malzemeler.DefaultIfEmpty()
                    join b in erp.Belgeler on d.BelgeId equals (int?)b.BelgeId into belgeler
                    from b in belgeler.DefaultIfEmpty()
                    select new { d, m.Kategorikodu, MalzemeTuru = (int?)m.Turu, b.CariId })
                .ToList()
                .Select(x => new DonemDetaySatir
                {
                    Turu = x.d.Turu ?? 0,
                    Yil = x.d.Tarih.Value.Year,
                    Ay = x.d.Tarih.Value.Month,
                    Net = x.d.Net ?? 0m,
                    Kdv = x.d.Kdv ?? 0m,
                    GenelTutar = x.d.GenelTutar ?? 0m,
                    GirisCikisKodu = x.d.GirisCikisKodu ?? 0,
                    Kategorikodu = x.Kategorikodu,
                    MalzemeTuru = x.MalzemeTuru,
                    DovizTuru = x.d.DovizTuru ?? 1,
                    DovizKuru = x.d.DovizKuru ?? 1m,
                    PlasiyerId = x.d.PlasiyerId,
                    CariId = x.CariId,
                    MalzemeId = x.d.MalzemeId
                })
                .ToList();
        }

        /// <summary>
        /// One flattened document line; Yil and Ay split the line date into year and month.
        /// </summary>
        private sealed class DonemDetaySatir
        {
            public int Turu { get; set; }
            public int Yil { get; set; }
            public int Ay { get; set; }
            public decimal Net { get; set; }
            public decimal Kdv { get; set; }
            public decimal GenelTutar { get; set; }
            public int GirisCikisKodu { get; set; }
            public string Kategorikodu { get; set; }
            public int? MalzemeTuru { get; set; }
            public int DovizTuru { get; set; }
            public decimal DovizKuru { get; set; }
            public int? PlasiyerId { get; set; }
            public int? CariId { get; set; }
            public int? MalzemeId { get; set; }
        }

        /// <summary>
        /// Each of these two arrays holds exactly the codes of the matching Malzeme and Hizmet
        /// arrays below.
        /// </summary>
        private static readonly int[] SatisTurleri = new[] { 8, 3, 7, 9, 18, 13 };
        private static readonly int[] AlisTurleri = new[] { 1, 2, 4, 6, 11, 16 };

        /// <summary>
        /// The sales list has the same codes as SatisTurleri in another order; the purchase list
        /// lacks code 2, which AlisTurleri and MalzemeAlisTurleri contain.
        /// </summary>
        private static readonly int[] SatisBelgeTuruListeTurleri = new[] { 3, 7, 8, 9, 13, 18 };
        private static readonly int[] AlisBelgeTuruListeTurleri = new[] { 1, 4, 6, 11, 16 };

        private static readonly int[] MalzemeSatisTurleri = new[] { 8, 3, 7, 18, 13 };
        private static readonly int[] HizmetSatisTurleri = new[] { 9 };
        private static readonly int[] MalzemeAlisTurleri = new[] { 1, 2, 6, 11, 16 };
        private static readonly int[] HizmetAlisTurleri = new[] { 4 };

        /// <summary>
        /// Share of pay in satis as a percentage to two decimals; pay 25 on satis 200 gives 12.5.
        /// Math.Round with no mode rounds midpoints to even.
        /// </summary>
        private static decimal YuzdeOran(decimal pay, decimal satis)
        {
            // Zero sales return 0 instead of throwing DivideByZeroException.
            if (satis == 0) return 0;

            return Math.Round((pay / satis) * 100m, 2);
        }
    }
}
