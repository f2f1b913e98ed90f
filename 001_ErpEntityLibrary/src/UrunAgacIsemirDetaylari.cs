/*
 * Holds one row keyed by ID. Every other field is nullable, so MalzemeId, UrunAgaciIsEmriId,
 * TuketimOperasyonId, Miktar, BrmCarpani and BrmSira may all be unset, like the string fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class UrunAgacIsemirDetaylari
    {
        [Key]
        public int ID { get; set; }
        public int? MalzemeId { get; set; }
        public int? UrunAgaciIsEmriId { get; set; }
        public int? TuketimOperasyonId { get; set; }
        public decimal? Miktar { get; set; }
        public string AmbarKodu { get; set; }
        public decimal? BrmCarpani { get; set; }
        public string Brm { get; set; }
        public int? BrmSira { get; set; }
        public string Aciklama { get; set; }
    }
}
