/*
 * Holds the pieces of a cari inspection screen. These are a risk block, a yearly turnover chart
 * built from month entries, open debt rows, statement rows and a summary. Each summary figure
 * comes as a value with a matching Text string. Date figures add an int day count beside the date.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Cari
{
    /// <summary>
    /// Every amount in the risk block is a non-nullable decimal, so a missing figure reads 0.
    /// </summary>
    public class CariInceleRiskBilgi
    {
        public decimal RiskLimiti { get; set; }
        public decimal AcikHesap { get; set; }
        public decimal CekRiski { get; set; }
        public decimal IrsaliyeRiski { get; set; }
        public decimal Teminat { get; set; }
        public decimal SenetRiski { get; set; }
        public decimal CariRiskToplam { get; set; }
        public decimal SiparisRiski { get; set; }
        public decimal KalanRisk { get; set; }
        public decimal TanimliDbsLimiti { get; set; }
        public decimal AcikDbsLimiti { get; set; }
    }

    public class CariInceleCiroGrafik
    {
        public int Yil { get; set; }
        public decimal ToplamCiro { get; set; }
        /// <summary>
        /// Aylar has no initializer, so it is null until filled.
        /// </summary>
        public List<CariInceleAylikCiro> Aylar { get; set; }
    }

    public class CariInceleAylikCiro
    {
        /// <summary>
        /// Each month carries its number in Ay plus two string forms, AyKodu and AyAdi.
        /// </summary>
        public int Ay { get; set; }
        public string AyKodu { get; set; }
        public string AyAdi { get; set; }
        public decimal Tutar { get; set; }
    }

    public class CariInceleKapanmamisBorc
    {
        public int Id { get; set; }
        public System.DateTime? Tarih { get; set; }
        public string No { get; set; }
        public string Tur { get; set; }
        public System.DateTime? Vade { get; set; }
        public decimal Borc { get; set; }
        public decimal AcikTutar { get; set; }
        /// <summary>
        /// Gun is a plain int here, while CariInceleExtreSatir holds it as int?, so only statement
        /// rows can carry no day count.
        /// </summary>
        public int Gun { get; set; }
    }

    public class CariInceleExtreSatir
    {
        public int Id { get; set; }
        public System.DateTime? Tarih { get; set; }
        public string No { get; set; }
        public string Tur { get; set; }
        public System.DateTime? Vade { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        /// <summary>
        /// Unlike open debt rows, statement rows carry both Alacak and a running Bakiye next to
        /// AcikTutar.
        /// </summary>
        public decimal Bakiye { get; set; }
        public decimal AcikTutar { get; set; }
        public int? Gun { get; set; }
    }

    public class CariInceleOzetBilgi
    {
        public decimal Kapanmamis { get; set; }
        public string KapanmamisText { get; set; }
        public decimal ToplamCiro { get; set; }
        public string ToplamCiroText { get; set; }
        public System.DateTime? OrtalamaVade { get; set; }
        /// <summary>
        /// OrtalamaVadeGun sits beside the nullable OrtalamaVade date. As an int, it reads 0 when
        /// no date was set.
        /// </summary>
        public int OrtalamaVadeGun { get; set; }
        public string OrtalamaVadeText { get; set; }
        public System.DateTime? IslemTarihiOrt { get; set; }
        public int IslemTarihiOrtGun { get; set; }
        public string IslemTarihiOrtText { get; set; }
        public System.DateTime? IslemTarihineGoreOrtVade { get; set; }
        public int IslemTarihineGoreOrtVadeGun { get; set; }
        public string IslemTarihineGoreOrtVadeText { get; set; }
        /// <summary>
        /// FaturaBazliVadeGunu is the only summary day figure with no matching date field.
        /// </summary>
        public int FaturaBazliVadeGunu { get; set; }
        public string FaturaBazliVadeGunuText { get; set; }
    }
}
