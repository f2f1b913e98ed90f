/*
 * Entity for one Belgeler record keyed by BelgeId rather than ID. It carries the totals Net, Brut,
 * Kdv and GenelToplam, Doviz values, banka, kasa and personel link ids, Perakende text fields and
 * Efatura flags. Most link ids are plain int and read 0 when unset, but CariId, CariSubeId and
 * PlasiyerId are nullable. The nullable totals need a default before arithmetic, and the plain
 * DateTime members read DateTime.MinValue until assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Belgeler
    {
        /// <summary>
        /// The key BelgeId shares its name with the BelgeId members of BankaDbsKayitlari,
        /// BelgeDokuman and BelgeDetaylari. No attribute here declares a relation between them.
        /// </summary>
        [Key]
        public int BelgeId { get; set; }
        public string SirketKodu { get; set; }
        public string Aciklama { get; set; }
        public int AmbarId { get; set; }
        public bool? Arsivlendi { get; set; }
        public bool? Banka { get; set; }
        /// <summary>
        /// BankaFisId, KasaHareketId, BankaHareketId, BankaId, PesinKasaId and the Personel ids are
        /// plain int, so 0 is what an unset link holds.
        /// </summary>
        public int BankaFisId { get; set; }
        public int? CariId { get; set; }
        public int? CariSubeId { get; set; }
        public short? Turu { get; set; }
        public string No { get; set; }
        public string BolumKodu { get; set; }
        public string Ozelkod { get; set; }
        public string BelgeNo { get; set; }
        public DateTime? Tarih { get; set; }
        public bool Yazdirildi { get; set; }
        /// <summary>
        /// YazdirlimaSayisi is a plain int next to the bool Yazdirildi, and nothing here keeps the
        /// two consistent.
        /// </summary>
        public int YazdirlimaSayisi { get; set; }
        public int Durumu { get; set; }
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public DateTime? Vade { get; set; }
        /// <summary>
        /// Isk, GenelIsk1 to GenelIsk3 and their GenelIskTutar values are plain decimal, unlike the
        /// nullable Isk1 to Isk3 on BelgeDetaylari.
        /// </summary>
        public decimal Isk { get; set; }
        public decimal GenelIsk1 { get; set; }
        public decimal GenelIsk2 { get; set; }
        public decimal GenelIsk3 { get; set; }
        public decimal GenelIskTutar1 { get; set; }
        public decimal GenelIskTutar2 { get; set; }
        public decimal GenelIskTutar3 { get; set; }
        public decimal Masraf { get; set; }
        public decimal EkKdv { get; set; }
        public decimal EkVergiTutari { get; set; }
        public decimal? MiktarBrutKg { get; set; }
        public decimal? MiktarHacimDs { get; set; }
        public decimal? MiktarNetKg { get; set; }
        /// <summary>
        /// GibeGonderildi, Earsivfatura and Efatura are bool?, while Eirsaliye further down is a
        /// plain bool that cannot be null.
        /// </summary>
        public bool? GibeGonderildi { get; set; }
        public bool? Earsivfatura { get; set; }
        public bool? Efatura { get; set; }
        public int? EfaturaSenaryo { get; set; }
        public string EfaturaSenaryoText { get; set; }
        public decimal BorsaTescilUcretTutari { get; set; }
        public decimal MeraFonuTutari { get; set; }
        public decimal TevfikatTutar { get; set; }
        public decimal SgkPrimKesintisiTutari { get; set; }
        /// <summary>
        /// DovizKuru is a plain decimal, but DovizTuru and DovizGenelToplam are nullable, so a
        /// record can hold a DovizKuru of 0 alongside a null DovizTuru.
        /// </summary>
        public decimal DovizKuru { get; set; }
        public short? DovizTuru { get; set; }
        public decimal? DovizGenelToplam { get; set; }
        public int? PlasiyerId { get; set; }
        /// <summary>
        /// GenelToplam, Net, Brut and Kdv are decimal?, and + on them gives null if any operand is
        /// null. For example, a Net of 100 plus a null Kdv gives null, not 100.
        /// </summary>
        public decimal? GenelToplam { get; set; }
        public decimal? Net { get; set; }
        public decimal? Brut { get; set; }
        public decimal? Kdv { get; set; }
        public bool? GizliBelge { get; set; }
        public int PesinKasaId { get; set; }
        public int KasaHareketId { get; set; }
        public int BankaHareketId { get; set; }
        public bool? Personel { get; set; }
        public int BankaId { get; set; }
        public int PersonelFisId { get; set; }
        public int PersonelHareketId { get; set; }
        public int PersonelId { get; set; }
        public string KdvMuafiyetKodu { get; set; }
        public int EFaturaTipi { get; set; }
        public string EfaturaTipiText { get; set; }
        public bool? Muhasebelesti { get; set; }
        public bool? Taksitlendirildi { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public bool Eirsaliye { get; set; }
        /// <summary>
        /// ResmiFaturaCariId is a plain int while ResmiFaturaFarkli is bool?, so the id can be 0
        /// whatever the flag holds.
        /// </summary>
        public int ResmiFaturaCariId { get; set; }
        public bool? ResmiFaturaFarkli { get; set; }
        public string PerakendeCariAdi { get; set; }
        public string PerakendeCariAdres { get; set; }
        public string PerakendeCariIl { get; set; }
        public string PerakendeCariIlce { get; set; }
        public string PerakendeCariVergiDairesi { get; set; }
        public string PerakendeCariVknoTck { get; set; }
        public string PerakendeSahisAdi { get; set; }
        public string PerakendeSahisSoyadi { get; set; }
        public decimal YuvarlamaTutari { get; set; }
        public bool TuccarPlasiyerFaturasiCariEtkisiz { get; set; }
        public decimal Maliyet { get; set; }
        public string IadeFaturaNo { get; set; }
        public DateTime? IadeFaturaTarihi { get; set; }
        public string OdemeNotu { get; set; }
        public string OdemeIban { get; set; }
        public bool IhracKayitli { get; set; }
        public decimal IhracKayitliKdv { get; set; }
        public bool Pesin { get; set; }
        public decimal GvStopajTutari { get; set; }
        public int OdemeGun { get; set; }
        public int MuhasebeFisId { get; set; }
        public bool? KontrolEdildi { get; set; }
        public int SozlesmeId { get; set; }
    }
}
