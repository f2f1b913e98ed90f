/*
 * A keyed row tied to a required RezervasyonId, with CakismaTipi and RiskSeviyesi strings,
 * nullable Aktif, UyariGecildi and MasaId, message texts, two times and user fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonCakismalari
    {
        [Key]
        public int Id { get; set; }
        public int RezervasyonId { get; set; }
        public string CakismaTipi { get; set; }
        public bool? Aktif { get; set; }
        public bool? UyariGecildi { get; set; }
        public int? MasaId { get; set; }
        public string RiskSeviyesi { get; set; }
        public string UyariMesaji { get; set; }
        public string Aciklama { get; set; }
        public DateTime UyariZamani { get; set; }
        public DateTime OlusturmaZamani { get; set; }
        public int UyariGosterilenKullaniciId { get; set; }
        public string UyariGosterilenKullaniciAdi { get; set; }
        /// <summary>
        /// AdisyonId is a non-nullable int, so a row without one reads 0 rather than null.
        /// </summary>
        public int AdisyonId { get; set; }
    }
}
