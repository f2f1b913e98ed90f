/*
 * Machine row keyed by Id with company, section, code and name, and a three-state Aktif flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Makineler
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Aktif { get; set; }
        public string Bolumu { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }
}
