/*
 * Holds one row whose key is PosId, set by the Key attribute; BankaHesapId and KomisyonOrani are
 * required, and VadeHesabaGecmeGunu may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class VisaPoslar
    {
        [Key]
        public int PosId { get; set; }
        public string SirketKodu { get; set; }
        public string Kodu { get; set; }
        public int BankaHesapId { get; set; }
        public decimal KomisyonOrani { get; set; }
        public int? VadeHesabaGecmeGunu { get; set; }
        public string Adi { get; set; }
    }
}
