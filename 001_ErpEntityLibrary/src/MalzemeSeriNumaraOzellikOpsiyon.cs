/*
 * Row keyed by Id linking a serial number to an option set. It holds question and choice texts and
 * sale and purchase extra prices with currency codes, all nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeSeriNumaraOzellikOpsiyon
    {
        [Key]
        public int Id { get; set; }
        public int? MalzemeSeriNoId { get; set; }
        public int? OzellikOpsiyonSetId { get; set; }
        public string OzellikSoru { get; set; }
        public string OzellikSecimi { get; set; }
        public decimal? ExtraFiyat { get; set; }
        public int? ExtraFiyatDovizTuru { get; set; }
        public decimal? ExtraFiyatAlim { get; set; }
        public int? ExtraFiyatAlimDovizTuru { get; set; }
    }
}
