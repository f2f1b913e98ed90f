/*
 * Flat record of auto-properties keyed by Id through [Key], with no behaviour. Contact, address
 * and text fields are strings, and optional numbers and dates use nullable types.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CrmMusteriGorusme
    {
        [Key]
        public int Id { get; set; }
        public int? CariId { get; set; }
        public DateTime? Tarih { get; set; }
        public string Durumu { get; set; }
        /// <summary>
        /// Apart from Id, KullaniciId is the only non-nullable int here, so it reads 0 until
        /// assigned.
        /// </summary>
        public int KullaniciId { get; set; }
        public string KullaniciAdiSoyadi { get; set; }
        public string GorusmeYapan { get; set; }
        public int? PlasiyerId { get; set; }
        public string CariAdi { get; set; }
        public bool? IletiOnayi { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
        public string ReferansTuruYazi { get; set; }
        public string Meslek { get; set; }
        public decimal? CiroHedefi { get; set; }
        public short? OnemSeviyesi { get; set; }
        public string GorusulenKisi { get; set; }
        public string Konu { get; set; }
        public string Aciklamalar { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string VergiTcNo { get; set; }
        public string Adres { get; set; }
        public DateTime? SonDurumZamani { get; set; }
        /// <summary>
        /// Both coordinates are strings, so any numeric use needs parsing. Either one may be null
        /// or empty independently of the other.
        /// </summary>
        public string KonumLan { get; set; }
        public string KonumLat { get; set; }
        public string CariKodu { get; set; }
    }
}
