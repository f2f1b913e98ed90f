/*
 * Cash voucher row keyed by ID. It carries amounts (Alacak, Borc, Toplam, and DovizToplami with
 * DovizTuru and DovizKuru), links to other records as int ids, and who added and last changed it.
 * The documented KasaGecmisiKilitliException ties these rows to a KasaKarti's KilitTarihi.
 * Nullable members may stay unset. Non-nullable ones hold 0, false or DateTime.MinValue on a new
 * instance until assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KasaFisi
    {
        [Key]
        public int ID { get; set; }
        public string No { get; set; }
        public string Ozelkod { get; set; }
        public short? Turu { get; set; }
        public string Aciklama { get; set; }
        public decimal? Alacak { get; set; }
        public decimal? Borc { get; set; }
        public int? PlasiyerId { get; set; }
        public string SirketKodu { get; set; }
        public string BolumKodu { get; set; }
        public string BelgeNo { get; set; }
        public DateTime? Tarih { get; set; }
        public decimal? Toplam { get; set; }
        public int CariFisId { get; set; }
        public int? CariId { get; set; }
        public decimal? DovizToplami { get; set; }
        public int? DovizTuru { get; set; }
        public int Durumu { get; set; }
        public string EkAciklama { get; set; }
        public int? KasaId { get; set; }
        /// <summary>
        /// DovizKuru is non-nullable while DovizToplami and DovizTuru are nullable, so an unfilled
        /// voucher shows a rate of 0, not null.
        /// </summary>
        public decimal DovizKuru { get; set; }
        public DateTime VadeTarihi { get; set; }
        public bool GizliBelge { get; set; }
        /// <summary>
        /// The Ekleyen and Duzelten triples each store a user's id and name side by side, and
        /// nothing here keeps the name in step with the id.
        /// </summary>
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public int KasaFisId { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public int ProjeId { get; set; }
        public int IslemFisiMuhasebeHesapId { get; set; }
        public int? BankaHesapId { get; set; }
        public int KrediKartId { get; set; }
        public int? CekSenId { get; set; }
        public int? MuhasebeFisId { get; set; }
        public int DekontId { get; set; }
        public bool? Muhasebelesti { get; set; }
        public int SozlesmeOdemePlaniId { get; set; }
        public int TaksitOdemeId { get; set; }
    }
}
