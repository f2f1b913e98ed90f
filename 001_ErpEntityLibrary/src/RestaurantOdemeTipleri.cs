/*
 * A keyed row with four strings: Aciklama, PosKodu, VirmanCariKodu and OkcSeriNo.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantOdemeTipleri
    {
        [Key]
        public int Id { get; set; }
        public string Aciklama { get; set; }
        public string PosKodu { get; set; }
        public string VirmanCariKodu { get; set; }
        public string OkcSeriNo { get; set; }
    }
}
