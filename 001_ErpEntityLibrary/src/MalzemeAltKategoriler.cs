/*
 * Row keyed by a long ID, unlike the int keys most entities here use, with company, subcategory
 * code, name and code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeAltKategoriler
    {
        [Key]
        public long ID { get; set; }
        public string SirketKodu { get; set; }
        public string AltKategorikodu { get; set; }
        public string Adi { get; set; }
        public string Kodu { get; set; }
    }
}
