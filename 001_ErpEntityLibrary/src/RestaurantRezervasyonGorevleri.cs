/*
 * A keyed row tied to a RezervasyonId, with GorevTipi, Durum, Baslik and Aciklama strings, a
 * nullable Aktif flag, creator and completer user fields, and three times.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonGorevleri
    {
        [Key]
        public int Id { get; set; }
        public int RezervasyonId { get; set; }
        public string GorevTipi { get; set; }
        public string Durum { get; set; }
        public bool? Aktif { get; set; }
        public string Baslik { get; set; }
        public string Aciklama { get; set; }
        public DateTime OlusturmaZamani { get; set; }
        public int OlusturanKullaniciId { get; set; }
        public string OlusturanKullaniciAdi { get; set; }
        /// <summary>
        /// SonTarih is nullable but TamamlanmaZamani is not, so an unset TamamlanmaZamani reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime? SonTarih { get; set; }
        public DateTime TamamlanmaZamani { get; set; }
        public int TamamlayanKullaniciId { get; set; }
        public string TamamlayanKullaniciAdi { get; set; }
    }
}
