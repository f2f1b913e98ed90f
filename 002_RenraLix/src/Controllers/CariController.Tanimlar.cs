/*
 * Shared lookup tables and private row shapes for the partial CariController. The integer
 * type-code sets come in sales and purchase groups, alongside Turkish month-name arrays and four
 * property-only classes that hold query rows. Nothing here holds mutable state: the arrays are
 * static readonly.
 */
using System;
using System.Data.Entity;
using System.Web.Http;
using RenraLix.Helpers;
using RenraLix.Models.Cari;
using RenraLix.Utilities;

namespace RenraLix.Controllers
{
    public partial class CariController : ApiController
    {
        // =====================================================================
        // CARİ-INCELE YARDIMCILARI
        // =====================================================================

        private static readonly int[] CiroSatisTurleri = { 8, 3, 7, 9, 18, 13 };
        /// <summary>
        /// The purchase set shares no code with the sales set above.
        /// </summary>
        private static readonly int[] CiroAlisTurleri = { 1, 2, 4, 6, 11, 16 };

        /// <summary>
        /// Same six codes as CiroSatisTurleri in a different order; the purchase list below leaves
        /// out code 2.
        /// </summary>
        private static readonly int[] CiroSatisBelgeListeTurleri = { 3, 7, 8, 9, 13, 18 };
        private static readonly int[] CiroAlisBelgeListeTurleri = { 1, 4, 6, 11, 16 };

        /// <summary>
        /// The material and service sets split each full set exactly: sales 8,3,7,18,13 plus 9 give
        /// CiroSatisTurleri, and purchase 1,2,6,11,16 plus 4 give CiroAlisTurleri.
        /// </summary>
        private static readonly int[] CiroMalzemeSatisTurleri = { 8, 3, 7, 18, 13 };
        private static readonly int[] CiroHizmetSatisTurleri = { 9 };
        private static readonly int[] CiroMalzemeAlisTurleri = { 1, 2, 6, 11, 16 };
        private static readonly int[] CiroHizmetAlisTurleri = { 4 };

        /// <summary>
        /// Element 0 is filler so a month number 1–12 indexes its name directly, e.g. 3 gives
        /// "Mart".
        /// </summary>
        private static readonly string[] CiroTurkceAyAdlari =
        {
            "", "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran",
            "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık"
        };

        /// <summary>
        /// Upper-case names in the same order and with the same filler at index 0.
        /// </summary>
        private static readonly string[] YaslandirmaAyAdlariBuyuk =
        {
            "", "OCAK", "ŞUBAT", "MART", "NİSAN", "MAYIS", "HAZİRAN",
            "TEMMUZ", "AĞUSTOS", "EYLÜL", "EKİM", "KASIM", "ARALIK"
        };

        /// <summary>
        /// Date, type and link fields are nullable, while the amounts are plain decimals that start
        /// at 0.
        /// </summary>
        private class CariInceleHareketSatir
        {
            public int Id { get; set; }
            public DateTime? Tarih { get; set; }
            public string No { get; set; }
            public short? Turu { get; set; }
            public string Aciklama { get; set; }
            public int? HareketBelgeId { get; set; }
            public short? HareketModul { get; set; }
            public DateTime? Vade { get; set; }
            public decimal Borc { get; set; }
            public decimal Alacak { get; set; }
            public decimal AcikTutar { get; set; }
        }

        private class CariInceleBelgeAck
        {
            public int BelgeId { get; set; }
            public string No { get; set; }
            public string Aciklama { get; set; }
        }

        /// <summary>
        /// Carries the account id with each row, so rows from several accounts can share one list.
        /// </summary>
        private sealed class YaslandirmaHareketSatir
        {
            public int CariId { get; set; }
            public DateTime? Tarih { get; set; }
            public DateTime? Vade { get; set; }
            public decimal Borc { get; set; }
            public decimal Alacak { get; set; }
        }

        /// <summary>
        /// Turu is an int here, whereas CariInceleHareketSatir.Turu is short?.
        /// </summary>
        private sealed class CiroDetaySatir
        {
            public int Turu { get; set; }
            public int BelgeId { get; set; }
            public decimal Net { get; set; }
            public decimal Kdv { get; set; }
            public decimal GenelTutar { get; set; }
            public int GirisCikisKodu { get; set; }
            public string Kategorikodu { get; set; }
            public DateTime? Tarih { get; set; }
        }
    }
}
