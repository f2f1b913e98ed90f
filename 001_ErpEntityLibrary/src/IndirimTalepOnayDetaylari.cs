/*
 * Keyed record of auto-properties for one row, linked through a non-nullable TalepId, with no
 * logic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class IndirimTalepOnayDetaylari
    {
        [Key]
        public int Id { get; set; }
        public int TalepId { get; set; }
        public int? SatirSira { get; set; }
        public int? MalzemeId { get; set; }
        public string MalzemeKodu { get; set; }
        public string MalzemeAdi { get; set; }
        public string Barkodu { get; set; }
        public string Brm { get; set; }
        /// <summary>
        /// Miktar, IndirimOrani, IndirimTutari and both unit prices are separate nullable decimals.
        /// Nothing here derives one from the others, so each holds whatever value was assigned.
        /// </summary>
        public decimal? Miktar { get; set; }
        public decimal? IndirimOrani { get; set; }
        public decimal? IndirimTutari { get; set; }
        public decimal? EskiDovBirimFiyat { get; set; }
        public decimal? YeniDovBirimFiyat { get; set; }
        public string SatirDetayMesaji { get; set; }
    }
}
