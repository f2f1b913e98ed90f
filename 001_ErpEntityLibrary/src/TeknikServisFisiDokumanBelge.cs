/*
 * Holds one row keyed by Id, carrying a byte array in Belge, two required ints FisId and
 * BelgeTuru, and four string fields that may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TeknikServisFisiDokumanBelge
    {
        [Key]
        public int Id { get; set; }
        public int FisId { get; set; }
        public string DosyaAdi { get; set; }
        public string DosyaTuru { get; set; }
        public int BelgeTuru { get; set; }
        public byte[] Belge { get; set; }
        public string Aciklama { get; set; }
        public string Uzanti { get; set; }
    }
}
