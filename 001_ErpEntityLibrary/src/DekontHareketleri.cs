/*
 * Keyed record whose key property is named ID. DekontId and KalemTuru are non-nullable ints that
 * read 0 when unset, while Turu and TryTutar may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class DekontHareketleri
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public int KalemTuru { get; set; }
        public string KalemKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public bool? GizliBelge { get; set; }
        public int DekontId { get; set; }
        public short? Turu { get; set; }
        public decimal? TryTutar { get; set; }
    }
}
