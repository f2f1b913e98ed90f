/*
 * Data holder for one TasiyiciPersoneller row keyed by Id, with identity, phone and Plaka text,
 * and an optional OnTanimliCariId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TasiyiciPersoneller
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Aktif { get; set; }
        public string TckNo { get; set; }
        public string Adi { get; set; }
        public string Soyadi { get; set; }
        public string Tel { get; set; }
        public string Plaka { get; set; }
        /// <summary>
        /// Dara is decimal?, so null means no value was recorded, which is not the same as 0.
        /// </summary>
        public decimal? Dara { get; set; }
        public int? OnTanimliCariId { get; set; }
    }
}
