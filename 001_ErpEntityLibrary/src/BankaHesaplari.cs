/*
 * Entity for one BankaHesaplari record keyed by ID. Apart from the key, DovizTuru is the only
 * non-nullable value, and every other member may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BankaHesaplari
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public bool? Aktif { get; set; }
        /// <summary>
        /// DovizTuru is short, not short?, so an account where it was never assigned reads 0.
        /// </summary>
        public short DovizTuru { get; set; }
        public string HesapAdi { get; set; }
        /// <summary>
        /// CanliBakiye and CanliBakiyeTarihi are separately nullable, so one may be null while the
        /// other holds a value.
        /// </summary>
        public decimal? CanliBakiye { get; set; }
        public int? BankaId { get; set; }
        public string HesapKodu { get; set; }
        public string HesapNo { get; set; }
        public short? HesapTuru { get; set; }
        public string Iban { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public decimal? KrediLimiti { get; set; }
        public string Sube { get; set; }
        public int? SubeKodu { get; set; }
        public decimal? TeminatTutari { get; set; }
        public string OzelKodu { get; set; }
        public DateTime? CanliBakiyeTarihi { get; set; }
        public string YetkiKodu { get; set; }
    }
}
