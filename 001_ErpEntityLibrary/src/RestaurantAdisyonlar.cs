/*
 * A keyed header row with a nullable MasaId, AcilisZaman and KapanisZaman, opening and closing
 * user fields, nullable flags such as Kapatildi and IptalEdildi, package customer fields, a
 * MasaDegisimLogu string, and several nullable payment amounts.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantAdisyonlar
    {
        [Key]
        public int Id { get; set; }
        public bool? Kapatildi { get; set; }
        public bool? MasaAdisyonPcdeAcik { get; set; }
        public int? MasaId { get; set; }
        public string AdisyonAcanKullaniciAdi { get; set; }
        public int? AdisyonAcanKullaniciId { get; set; }
        public DateTime? AcilisZaman { get; set; }
        public int? KisiSayisi { get; set; }
        public DateTime? KapanisZaman { get; set; }
        public bool? IptalEdildi { get; set; }
        public DateTime? AdisyonYazmaZamani { get; set; }
        public int? KayipKacakIkramKullaniciId { get; set; }
        public string KayipKacakIkramKullaniciAdi { get; set; }
        public bool? PaketMusterisi { get; set; }
        public int? PaketMusteriId { get; set; }
        public bool? AdisyonYazildi { get; set; }
        public string AdisyonYazdiran { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// OncekiMasaId and AdisyonKapatanKullaniciIId are non-nullable ints, so they read 0 until
        /// they are assigned.
        /// </summary>
        public int OncekiMasaId { get; set; }
        public string MasaDegisimLogu { get; set; }
        public string Indirim { get; set; }
        public string AdisyonKapatanKullaniciAdi { get; set; }
        public int AdisyonKapatanKullaniciIId { get; set; }
        /// <summary>
        /// OdemeTutari and the Diger, Nakit and Kart amounts are separate nullable decimals, and
        /// nothing here keeps their sum equal; adding them with + gives null if any one of them is
        /// null.
        /// </summary>
        public decimal? OdemeTutari { get; set; }
        public int? KapanisOdemeTipi { get; set; }
        public decimal? OdemeTutariDiger { get; set; }
        public decimal? OdemeTutariNakit { get; set; }
        public decimal? OdemeTutariKart { get; set; }
        public string EAdsiyonNo { get; set; }
        public string OkcSeriNo { get; set; }
        public int? RestOdemeTipId { get; set; }
    }
}
