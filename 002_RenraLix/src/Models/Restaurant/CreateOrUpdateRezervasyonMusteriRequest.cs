/*
 * Create-or-update body for a reservation customer with names, phone, notes, external ids and
 * reservation stats. Every field except Id is either a reference type or nullable, so each may be
 * left out.
 */
using System;

namespace RenraLix.Models.Restaurant
{
    public class CreateOrUpdateRezervasyonMusteriRequest
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public bool? Aktif { get; set; }
        public string GenelNot { get; set; }
        public string MobilKullaniciId { get; set; }
        public DateTime? SonRezervasyonZamani { get; set; }
        public string Soyadi { get; set; }
        public string Telefon { get; set; }
        public int? ToplamRezervasyonSayisi { get; set; }
        public string WhatsappId { get; set; }
    }
}
