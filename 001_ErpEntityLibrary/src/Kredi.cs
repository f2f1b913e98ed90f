using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Kredi
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Kapandi { get; set; }
        public int BankaHesapId { get; set; }
        public decimal? Tutar { get; set; }
        public short? DovizTuru { get; set; }
    }
}
