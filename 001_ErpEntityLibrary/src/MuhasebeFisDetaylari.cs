/*
 * Stores one keyed detail row with nullable date, account, header and amount fields, plus two
 * required integers for the source document.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MuhasebeFisDetaylari
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public int? HesapId { get; set; }
        public bool? GizliBelge { get; set; }
        public int? FisId { get; set; }
        public int KaynakBelgeTuru { get; set; }
        public int KaynakBelgeReferans { get; set; }
        /// <summary>
        /// Borc and Alacak are nullable, so Borc - Alacak is null if either is null; for example,
        /// 100 and null gives null unless each side is coalesced with ?? 0.
        /// </summary>
        public decimal? Borc { get; set; }
        public decimal? Alacak { get; set; }
    }
}
