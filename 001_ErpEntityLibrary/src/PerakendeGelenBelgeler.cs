/*
 * A keyed header row with a nullable date, a nullable short BelgeTuru and a string AmbarKodu.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PerakendeGelenBelgeler
    {
        [Key]
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public short? BelgeTuru { get; set; }
        public string AmbarKodu { get; set; }
    }
}
