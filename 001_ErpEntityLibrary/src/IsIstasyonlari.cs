/*
 * Entity row keyed by an int Id, holding a company code, a three-state Aktif flag, a name and two
 * depot codes as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class IsIstasyonlari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Aktif { get; set; }
        public string Adi { get; set; }
        public string HammaddeTuketimDeposu { get; set; }
        public string UretimdenCikisDeposu { get; set; }
    }
}
