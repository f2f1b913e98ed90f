/*
 * Row keyed by ID holding a translation for a SourceId within a Module and Turu, for one UlkeKodu,
 * as text in Ceviri and as raw bytes in CevirTxtDat.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Languages
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public int Module { get; set; }
        public int Turu { get; set; }
        public int SourceId { get; set; }
        public string UlkeKodu { get; set; }
        public byte[] CevirTxtDat { get; set; }
        public string Ceviri { get; set; }
    }
}
