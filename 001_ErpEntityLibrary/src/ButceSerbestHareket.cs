using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ButceSerbestHareket
    {
        [Key]
        public int ID { get; set; }
        public int? ButceId { get; set; }
        public string SirketKodu { get; set; }
        public decimal? Tutar { get; set; }
        public short? Turu { get; set; }
    }
}
