/*
 * Keyed record of four strings, SirketKodu, Kodu, Adi and Birim, with no logic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class InsaatImalatTurleri
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Birim { get; set; }
    }
}
