/*
 * Row keyed by Id holding an amount, currency, rates, instalment count and a Kapandi flag, all
 * nullable, with a company code and a bank account id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Kredi
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Kapandi { get; set; }
        public int? BankaHesapId { get; set; }
        public decimal? Tutar { get; set; }
        public short? DovizTuru { get; set; }
        public string No { get; set; }
        public DateTime? Tarih { get; set; }
        public int? TaksitSayisi { get; set; }
        /// <summary>
        /// Lifted arithmetic applies to these decimal? rates. For example, Tutar * FaizOrani is
        /// null whenever either Tutar or FaizOrani is unset.
        /// </summary>
        public decimal? FaizOrani { get; set; }
        public decimal? VergiOrani { get; set; }
        public string Aciklama { get; set; }
        public decimal? DovizKuru { get; set; }
        public int? Turu { get; set; }
    }
}
