/*
 * Material voucher row keyed by Id. It holds document numbers and dates, partner and warehouse
 * links as int ids, and carrier details. It also holds e-dispatch settings, discount, tax and
 * total amounts in local and foreign currency, weights and volume, production order links, and
 * audit and accounting state. Nullable members may be left unset; non-nullable ones read 0, false
 * or DateTime.MinValue on a new instance.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeFisleri
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Muhasebelesti { get; set; }
        public bool? GibeGonderildi { get; set; }
        public int FaturaId { get; set; }
        public short? Turu { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public string No { get; set; }
        /// <summary>
        /// The Ekleyen and Duzelten groups store user id and name side by side; the class keeps no
        /// link between them.
        /// </summary>
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public string BelgeNo { get; set; }
        public bool? Eirsaliye { get; set; }
        public bool GizliBelge { get; set; }
        public decimal Maliyet { get; set; }
        public int CariId { get; set; }
        public int TasiciPersonelId { get; set; }
        public int TasiyiciFirmaId { get; set; }
        public string TasiyiciAdi { get; set; }
        public string TasiyiciPlaka { get; set; }
        public string TasiyiciVkno { get; set; }
        /// <summary>
        /// Each e-dispatch setting is stored twice, as a nullable number and as text, and nothing
        /// here keeps the pair in step.
        /// </summary>
        public int? EirsaliyeSenaryo { get; set; }
        public string EirsaliyeSenaryoText { get; set; }
        public int? EirsaliyeTipi { get; set; }
        public string EirsaliyeTipiText { get; set; }
        public int PersonelId { get; set; }
        public short? Durumu { get; set; }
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
        public DateTime Vade { get; set; }
        public string BolumKodu { get; set; }
        public int? PlasiyerId { get; set; }
        public int OdemeGun { get; set; }
        public int AmbarId { get; set; }
        /// <summary>
        /// Brut, Net and Kdv are decimal? while Isk and GenelToplam are plain decimals. For
        /// example, Brut - Isk is null when Brut is null, so null checks are needed before totals
        /// are combined.
        /// </summary>
        public decimal? Brut { get; set; }
        public decimal Isk { get; set; }
        public decimal? Net { get; set; }
        public decimal? Kdv { get; set; }
        public decimal GenelToplam { get; set; }
        /// <summary>
        /// DovizKuru and DovizGenelToplam are non-nullable and default to 0, while DovizTuru
        /// further down is short?.
        /// </summary>
        public decimal DovizKuru { get; set; }
        public decimal DovizGenelToplam { get; set; }
        /// <summary>
        /// AmbarId and HedefAmbarId are both non-nullable ints defaulting to 0. The two UrunAgaci
        /// order ids after them are nullable.
        /// </summary>
        public int HedefAmbarId { get; set; }
        public int? UrunAgaciIsEmriId { get; set; }
        public int? UrunAgaciOperasyonIsEmriId { get; set; }
        public int MuhasebeFisId { get; set; }
        public bool? ResmiFarkli { get; set; }
        public int ResmiCariId { get; set; }
        public bool FaturalanmayacakSevkAmacli { get; set; }
        public DateTime SevkTarihi { get; set; }
        public bool? EmanetSevki { get; set; }
        /// <summary>
        /// Tutar is a separate decimal? from GenelToplam; the class does not derive one from the
        /// other.
        /// </summary>
        public decimal? Tutar { get; set; }
        public short? DovizTuru { get; set; }
    }
}
