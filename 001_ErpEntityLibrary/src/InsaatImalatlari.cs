/*
 * Keyed record of auto-properties with no logic. It holds quantity and price values, creator
 * fields and an optional image as a byte array.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class InsaatImalatlari
    {
        [Key]
        public int Id { get; set; }
        public string Ekleyen { get; set; }
        public DateTime EklemeTarihi { get; set; }
        public string SirketKodu { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// CariId and ImalatTuruId are non-nullable and read 0 until set, while ProjeId may be
        /// null.
        /// </summary>
        public int CariId { get; set; }
        public string BolumKodu { get; set; }
        public string ImalatTuruAdi { get; set; }
        public int ImalatTuruId { get; set; }
        public decimal? Miktar { get; set; }
        public decimal? BirimFiyat { get; set; }
        public int? ProjeId { get; set; }
        public DateTime? Tarih { get; set; }
        /// <summary>
        /// ToplamTutar is not computed by this class. With Miktar 3 and BirimFiyat 150, it stays
        /// null unless 450 or another value is assigned.
        /// </summary>
        public decimal? ToplamTutar { get; set; }
        public byte[] Resim { get; set; }
    }
}
