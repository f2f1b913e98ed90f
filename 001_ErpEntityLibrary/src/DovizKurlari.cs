/*
 * Keyed record pairing a DovizTuru value and a non-nullable Tarih with nullable SatisKuru and
 * AlisKuru, so a row can exist with either rate missing.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class DovizKurlari
    {
        [Key]
        public int ID { get; set; }
        public int? DovizTuru { get; set; }
        public string SirketKodu { get; set; }
        public DateTime Tarih { get; set; }
        public decimal? SatisKuru { get; set; }
        public decimal? AlisKuru { get; set; }
        public string MerkezBankasiKodu { get; set; }
    }
}
