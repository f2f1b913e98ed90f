/*
 * Keyed record of auto-properties with no logic. It combines nullable price and link values with
 * string codes for matching against other records.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Fiyatlar
    {
        [Key]
        public int ID { get; set; }
        public int? MalzemeId { get; set; }
        public string SirketKodu { get; set; }
        public string AmbarKodu { get; set; }
        public string OdemeKodu { get; set; }
        public short? DovizTuru { get; set; }
        public int? Turu { get; set; }
        public decimal? Fiyat { get; set; }
        public bool? KdvDahil { get; set; }
        public bool? Aktif { get; set; }
        /// <summary>
        /// BaslangicTarihi and BitisTarihi are non-nullable, so every row has both bounds,
        /// DateTime.MinValue when unset. The class stores them without relating one to the other.
        /// </summary>
        public DateTime BaslangicTarihi { get; set; }
        public DateTime BitisTarihi { get; set; }
        public string CariKodu { get; set; }
        public string CariGrupKodu { get; set; }
        public string CariAltGrupKodu { get; set; }
        public string No { get; set; }
        public string Aciklama { get; set; }
        public DateTime DuzenlemeTarihi { get; set; }
        public int? VaryantTablosuId { get; set; }
        /// <summary>
        /// CariOzelKod1 through CariOzelKod5 are five independent strings, and each may be null on
        /// its own.
        /// </summary>
        public string CariOzelKod1 { get; set; }
        public string CariOzelKod2 { get; set; }
        public string CariOzelKod3 { get; set; }
        public string CariOzelKod4 { get; set; }
        public string CariOzelKod5 { get; set; }
    }
}
