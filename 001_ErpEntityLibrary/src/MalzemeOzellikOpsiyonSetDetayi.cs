/*
 * Set entry keyed by Id with a property name and sale and purchase extra prices. The prices and
 * their currency codes are all nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeOzellikOpsiyonSetDetayi
    {
        [Key]
        public int Id { get; set; }
        public int? OzellikSetId { get; set; }
        public string Ozellik { get; set; }
        public int? ExtraFiyatDovizTuru { get; set; }
        public decimal? ExtraFiyat { get; set; }
        public int? ExtraFiyatAlimDovizTuru { get; set; }
        public decimal? ExtraFiyatAlim { get; set; }
    }
}
