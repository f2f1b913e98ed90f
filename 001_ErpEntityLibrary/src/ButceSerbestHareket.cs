/*
 * Entity keyed by Id with a nullable ButceId, Tutar, Turu and Tarih, so every value after the key
 * may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ButceSerbestHareket
    {
        [Key]
        public int Id { get; set; }
        public int? ButceId { get; set; }
        public string SirketKodu { get; set; }
        public decimal? Tutar { get; set; }
        public short? Turu { get; set; }
        public DateTime? Tarih { get; set; }
        public string No { get; set; }
        public string Aciklama { get; set; }
    }
}
