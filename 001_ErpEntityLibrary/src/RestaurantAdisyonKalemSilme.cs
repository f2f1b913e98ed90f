/*
 * A keyed row with a non-nullable Tarih, nullable AdisyonId, MalzemeId, SilinenMiktar and
 * SilinenFiyat, user fields, and text copies held in MalzemeAdi and Secenek.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantAdisyonKalemSilme
    {
        [Key]
        public int Id { get; set; }
        public DateTime Tarih { get; set; }
        public int? AdisyonId { get; set; }
        public int? MalzemeId { get; set; }
        public decimal? SilinenMiktar { get; set; }
        public int? SilenKullanici { get; set; }
        public string SilenKullaniciAdi { get; set; }
        public decimal? SilinenFiyat { get; set; }
        /// <summary>
        /// AdisyonYazilmis and IptalBilgisiMutfagaYazildi are plain bool values that default to
        /// false, while MutfakYazilmis is nullable.
        /// </summary>
        public bool AdisyonYazilmis { get; set; }
        public bool? MutfakYazilmis { get; set; }
        public bool IptalBilgisiMutfagaYazildi { get; set; }
        public string MalzemeAdi { get; set; }
        public string Secenek { get; set; }
        public string Aciklama { get; set; }
    }
}
