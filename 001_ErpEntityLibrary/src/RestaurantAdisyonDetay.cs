/*
 * A keyed line row with nullable AdisyonId and MalzemeId references, decimal quantity, price,
 * total, discount and Kdv values, several nullable flags, four OzellikAciklama texts, and insert
 * audit fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantAdisyonDetay
    {
        [Key]
        public int Id { get; set; }
        public int? AdisyonId { get; set; }
        public int? MalzemeId { get; set; }
        public bool? MutfakYazildi { get; set; }
        public string Secenek { get; set; }
        /// <summary>
        /// Every amount is a stored decimal? that this class never derives, so Genel, Net and
        /// KdvTutar keep the values written to them even when Miktar or Fiyat change.
        /// </summary>
        public decimal? Miktar { get; set; }
        public decimal? KdvOran { get; set; }
        public decimal? Fiyat { get; set; }
        public decimal? Genel { get; set; }
        public decimal? Net { get; set; }
        public decimal? IndirimOran { get; set; }
        public decimal? IndirimTutar { get; set; }
        public string IndirimAciklama { get; set; }
        public decimal? KdvTutar { get; set; }
        public bool? AdisyonYazildi { get; set; }
        /// <summary>
        /// EklemeZamani is non-nullable and reads as DateTime.MinValue until it is assigned.
        /// </summary>
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdi { get; set; }
        public int EkleyenKullanici { get; set; }
        public string OzellikAciklama { get; set; }
        public string OzellikAciklama2 { get; set; }
        public string OzellikAciklama3 { get; set; }
        public bool? IkramEdildi { get; set; }
        public string OzellikAciklama4 { get; set; }
        public bool? IadeEdildi { get; set; }
        public decimal? IadeMiktari { get; set; }
        public string IadeNotu { get; set; }
        public string IkramIadeEdenKullaniciAdi { get; set; }
        public int? IkramIadeEdenKullaniciId { get; set; }
        public string MutfakYazdiran { get; set; }
        public string AdisyonYazdiran { get; set; }
        public string IkramNotu { get; set; }
    }
}
