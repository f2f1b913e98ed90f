using System;

namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Mobil Tahsilat detay kalemi (alt liste).
    /// Her kalem farklı bir para kalemi tutar (nakit, çek, kredi kartı vb.).
    /// </summary>
    public class MobilTahsilatDetayViewModel
    {
        /// <summary>
        /// Every value field is nullable, so an unset amount or date comes through as null.
        /// </summary>
        public int ID { get; set; }
        public int FisId { get; set; }
        public string Tur { get; set; } // "NAKİT", "ÇEK", "KREDİ KARTI", "SENET" vb.
        public string TurKod { get; set; }
        public DateTime? Vade { get; set; }
        public decimal? Tutar { get; set; }
        public string OdemeYer { get; set; }
        public string Banka { get; set; }
        public string BankaKod { get; set; }
        public string HesapNo { get; set; }
        public string SeriNo { get; set; }
        /// <summary>
        /// Nullable, so unknown stays distinct from false.
        /// </summary>
        public bool? SenedeIst { get; set; }
        public string SenetNo { get; set; }
        public string VisaOnayKodu { get; set; }
    }
}
