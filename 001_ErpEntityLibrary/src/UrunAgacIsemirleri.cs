/*
 * Holds one row keyed by Id whose only required value besides the key is the int UrunAgaciId;
 * MalzemeId, Miktar, BrmCarpani and BrmSira are nullable, as are the strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class UrunAgacIsemirleri
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public decimal? Miktar { get; set; }
        public string No { get; set; }
        public int UrunAgaciId { get; set; }
        public string Brm { get; set; }
        public int? MalzemeId { get; set; }
        public decimal? BrmCarpani { get; set; }
        public int? BrmSira { get; set; }
    }
}
