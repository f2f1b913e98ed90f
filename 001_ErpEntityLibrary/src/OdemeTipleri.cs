/*
 * A keyed row with a company code, the strings OdemeKodu and Aciklama, and a nullable integer Gun.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class OdemeTipleri
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public int? Gun { get; set; }
        public string OdemeKodu { get; set; }
        public string Aciklama { get; set; }
    }
}
