/*
 * Keyed by PlasiyerId, it holds a company code, Kodu, Adi, three Ozelkod strings, Tel and Email,
 * plus a nullable Aktif flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Plasiyer
    {
        [Key]
        public int PlasiyerId { get; set; }
        public string SirketKodu { get; set; }
        public string Kodu { get; set; }
        /// <summary>
        /// A null Aktif is neither true nor false, so a filter on Aktif == true leaves such rows
        /// out.
        /// </summary>
        public bool? Aktif { get; set; }
        public string Adi { get; set; }
        public string Ozelkod1 { get; set; }
        public string Ozelkod2 { get; set; }
        public string Tel { get; set; }
        public string Ozelkod3 { get; set; }
        public string Email { get; set; }
    }
}
