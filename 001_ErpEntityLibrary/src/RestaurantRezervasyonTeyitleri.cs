/*
 * A keyed row with TeyitDurumu, TeyitTipi and MusteriCevabi strings, nullable AramaZamani and
 * SonrakiTakipZamani, a nullable Aktif flag, and the ArayanKullaniciId and ArayanKullaniciAdi
 * fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonTeyitleri
    {
        [Key]
        public int Id { get; set; }
        public string Aciklama { get; set; }
        public bool? Aktif { get; set; }
        public DateTime? AramaZamani { get; set; }
        public string MusteriCevabi { get; set; }
        /// <summary>
        /// Unlike the other reservation rows shown, RezervasyonId is nullable here.
        /// </summary>
        public int? RezervasyonId { get; set; }
        public DateTime? SonrakiTakipZamani { get; set; }
        public string TeyitDurumu { get; set; }
        public string TeyitTipi { get; set; }
        public DateTime OlusturmaZamani { get; set; }
        public int ArayanKullaniciId { get; set; }
        public string ArayanKullaniciAdi { get; set; }
    }
}
