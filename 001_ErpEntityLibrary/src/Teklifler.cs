/*
 * Header row for an offer, keyed by TeklifId, whose name matches the nullable TeklifId on
 * TeklifDetaylari lines. Its fields largely match Siparisler, with SozlesmeId and SozlesmeOlustu
 * added and without Onaylandi, YonetimOnayladi, Onaylayan, OnayTarihi and GizliBelge. Totals are
 * stored values that nothing here recomputes.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Teklifler
    {
        [Key]
        public int TeklifId { get; set; }
        /// <summary>
        /// SozlesmeId is a non-nullable int, so an offer with no linked record holds 0;
        /// SozlesmeOlustu is a separate bool? that nothing here keeps in step with it.
        /// </summary>
        public int SozlesmeId { get; set; }
        public string SirketKodu { get; set; }
        public string No { get; set; }
        public short? Turu { get; set; }
        public bool? SozlesmeOlustu { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public string BelgeNo { get; set; }
        public decimal Maliyet { get; set; }
        /// <summary>
        /// CariId and OdemeTipId are non-nullable here, while the same fields on Siparisler are
        /// int?.
        /// </summary>
        public int CariId { get; set; }
        public decimal? DovizKuru { get; set; }
        public int Durumu { get; set; }
        public decimal EkKdv { get; set; }
        public string Aciklama { get; set; }
        public decimal GenelIskTutar1 { get; set; }
        public decimal GenelIsk1 { get; set; }
        public decimal TevfikatTutar { get; set; }
        public decimal Masraf { get; set; }
        public string Ozelkod { get; set; }
        public DateTime? Tarih { get; set; }
        public decimal MiktarBrutKg { get; set; }
        public decimal MiktarNetKg { get; set; }
        public decimal MiktarHacimDs { get; set; }
        public int CariSubeId { get; set; }
        public short? DovizTuru { get; set; }
        public DateTime? Vade { get; set; }
        public string BolumKodu { get; set; }
        public int? PlasiyerId { get; set; }
        public int? AmbarId { get; set; }
        public int OdemeTipId { get; set; }
        /// <summary>
        /// Brut, Isk and Net are non-nullable decimals here but decimal? on Siparisler, so copying
        /// values between the two needs a rule for null.
        /// </summary>
        public decimal Brut { get; set; }
        public decimal Isk { get; set; }
        public decimal Net { get; set; }
        public decimal? Kdv { get; set; }
        public decimal? GenelToplam { get; set; }
        public decimal? DovizGenelToplam { get; set; }
        /// <summary>
        /// GerceklesmeDurumu is a non-nullable int that reads as 0 when unset; unlike on
        /// Siparisler, it can never be null.
        /// </summary>
        public int GerceklesmeDurumu { get; set; }
    }
}
