/*
 * Data holder for one image row tied to a service slip by FisId, with the image bytes kept in
 * img1.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TeknikServisFisGaleriResimleri
    {
        [Key]
        public int ID { get; set; }
        public int FisId { get; set; }
        public string SirketKodu { get; set; }
        public byte[] img1 { get; set; }
    }
}
