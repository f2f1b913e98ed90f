/*
 * A keyed row tied to a required RezervasyonId, with Kanal, BildirimTipi and Durum strings, a
 * nullable Aktif flag, Baslik and Mesaj texts, and two non-nullable times.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonBildirimleri
    {
        [Key]
        public int Id { get; set; }
        public int RezervasyonId { get; set; }
        public string Kanal { get; set; }
        public string BildirimTipi { get; set; }
        public string Durum { get; set; }
        public bool? Aktif { get; set; }
        public string Baslik { get; set; }
        public string Mesaj { get; set; }
        public DateTime PlanlananZaman { get; set; }
        public DateTime OlusturmaZamani { get; set; }
    }
}
