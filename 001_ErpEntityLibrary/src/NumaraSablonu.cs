/*
 * Holds SirketKodu, ModulNo and Islemtipi with a string Onek and nullable Uzunluk and No integers,
 * so reading either .Value without a HasValue check throws.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class NumaraSablonu
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public int ModulNo { get; set; }
        public int Islemtipi { get; set; }
        public string Onek { get; set; }
        public int? Uzunluk { get; set; }
        public int? No { get; set; }
    }
}
