/*
 * A keyed header row with a string No, a nullable short Turu, a nullable decimal Tutar, a nullable
 * date and a required KaynakTuru.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MuhasebeFisleri
    {
        [Key]
        public int Id { get; set; }
        public bool? DefterCekildi { get; set; }
        public string No { get; set; }
        public short? Turu { get; set; }
        public int KaynakTuru { get; set; }
        public decimal? Tutar { get; set; }
        public DateTime? Tarih { get; set; }
    }
}
