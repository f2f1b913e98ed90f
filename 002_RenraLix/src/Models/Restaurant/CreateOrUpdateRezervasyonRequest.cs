/*
 * Create-or-update body for a reservation. Apart from Id, every field is nullable or a string, so
 * a caller can send any subset.
 */
using System;

namespace RenraLix.Models.Restaurant
{
    public class CreateOrUpdateRezervasyonRequest
    {
        public int Id { get; set; }
        public bool? Aktif { get; set; }
        /// <summary>
        /// The reservation window and the blocking window are separate pairs of start and end
        /// times, with no ordering enforced here.
        /// </summary>
        public DateTime? BaslangicZamani { get; set; }
        public DateTime? BitisZamani { get; set; }
        public DateTime? BlokajBaslangicZamani { get; set; }
        public DateTime? BlokajBitisZamani { get; set; }
        public int? CocukSayisi { get; set; }
        public string DisSistemReferansNo { get; set; }
        public string Durum { get; set; }
        /// <summary>
        /// State flags come paired with their own timestamps, as with GeldiMi and GeldiZamani or
        /// MasayaAlindiMi and MasayaAlindiZamani, and this type keeps no link between a flag and
        /// its time.
        /// </summary>
        public bool? GeldiMi { get; set; }
        public DateTime? GeldiZamani { get; set; }
        public string IptalNedeni { get; set; }
        public DateTime? IptalZamani { get; set; }
        public string Kaynak { get; set; }
        public int? KisiSayisi { get; set; }
        public string MasaAdi { get; set; }
        public int? MasaId { get; set; }
        public int? MasaKullanimUyariDakika { get; set; }
        public bool? MasayaAlindiMi { get; set; }
        public DateTime? MasayaAlindiZamani { get; set; }
        /// <summary>
        /// MobilTalepId, DisSistemReferansNo and WhatsappMesajId are free strings carried as given.
        /// </summary>
        public string MobilTalepId { get; set; }
        public string MusteriAdi { get; set; }
        public int? MusteriId { get; set; }
        public string MusteriNotu { get; set; }
        public string MusteriSoyadi { get; set; }
        public string MusteriTelefon { get; set; }
        public string MusteriTeyitAciklama { get; set; }
        public string MusteriTeyitDurumu { get; set; }
        public DateTime? MusteriTeyitZamani { get; set; }
        public DateTime? NoShowZamani { get; set; }
        public bool? OnayGerekiyorMu { get; set; }
        public DateTime? OnayZamani { get; set; }
        public string PersonelNotu { get; set; }
        public string RezervasyonNo { get; set; }
        public DateTime? RezervasyonTarihi { get; set; }
        public int? TahminiSureDakika { get; set; }
        public string WhatsappMesajId { get; set; }
        public int? YetiskinSayisi { get; set; }
        /// <summary>
        /// AdisyonId is nullable, so a reservation can exist with no linked adisyon.
        /// </summary>
        public int? AdisyonId { get; set; }
    }
}
