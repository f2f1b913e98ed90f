/*
 * Entity for one BelgeDetaylari line keyed by ID. It holds Miktar and Brm values, Isk1 to Isk8
 * with their Tutar counterparts, Kdv, Tevfikat and Doviz values, and Ekleyen and Duzelten user
 * fields. Nullability varies from member to member. A plain decimal or int reads 0 and a plain
 * DateTime reads DateTime.MinValue until assigned, while the nullable amounts such as Net, Brut,
 * Kdv and GenelTutar need a default before arithmetic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BelgeDetaylari
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public int? ButceId { get; set; }
        public int? MalzemeId { get; set; }
        public DateTime? Tarih { get; set; }
        /// <summary>
        /// BelgeId is int? here, but BelgeDokuman and BankaDbsKayitlari declare a plain int
        /// BelgeId. A null here has no counterpart there, so copying it needs GetValueOrDefault or
        /// an explicit cast.
        /// </summary>
        public int? BelgeId { get; set; }
        public string BolumKodu { get; set; }
        public string Brm { get; set; }
        public decimal? Miktar { get; set; }
        /// <summary>
        /// BrmCarpani is a plain decimal that defaults to 0, so multiplying by it on a line where
        /// it was never set gives 0.
        /// </summary>
        public decimal BrmCarpani { get; set; }
        public decimal? AnaMiktari { get; set; }
        public string AmbarKodu { get; set; }
        public decimal MiktarBrutKg { get; set; }
        /// <summary>
        /// Isk1 to Isk3 and their Tutar values are nullable, and Isk4 to Isk8 are plain decimal. Of
        /// the later Tutar values, only Isk4Tutar and Isk5Tutar are nullable, so code looping over
        /// all eight has to handle both shapes.
        /// </summary>
        public decimal? Isk1 { get; set; }
        public decimal? Isk1Tutar { get; set; }
        public decimal? Isk2 { get; set; }
        public decimal? Isk2Tutar { get; set; }
        public decimal? Isk3 { get; set; }
        public decimal? Isk3Tutar { get; set; }
        public decimal Isk4 { get; set; }
        public decimal? Isk4Tutar { get; set; }
        public decimal Isk5 { get; set; }
        public decimal? Isk5Tutar { get; set; }
        public decimal Isk6 { get; set; }
        public decimal Isk6Tutar { get; set; }
        public decimal Isk7 { get; set; }
        public decimal Isk7Tutar { get; set; }
        public decimal Isk8 { get; set; }
        public decimal Isk8Tutar { get; set; }
        /// <summary>
        /// IskTutari is nullable and separate from the eight Tutar members. Nothing in this class
        /// keeps it equal to their sum.
        /// </summary>
        public decimal? IskTutari { get; set; }
        public DateTime KayitTarihi { get; set; }
        public int BrmSira { get; set; }
        /// <summary>
        /// TevfikatPay, TevfikatPayda and TevfikatTutar are nullable. Dividing a decimal by a Payda
        /// of 0 throws DivideByZeroException, and a null Payda makes the lifted division null.
        /// </summary>
        public decimal? TevfikatPay { get; set; }
        public decimal? TevfikatPayda { get; set; }
        public decimal? TevfikatTutar { get; set; }
        public decimal IhracKayitliKdv { get; set; }
        public bool? GizliBelge { get; set; }
        public decimal? Net { get; set; }
        public decimal? BrmFiyati { get; set; }
        public decimal? Brut { get; set; }
        public string KdvMuafiyetKodu { get; set; }
        public decimal? Kdv { get; set; }
        public decimal? KdvOran { get; set; }
        public decimal? GenelTutar { get; set; }
        public decimal Masraf { get; set; }
        public decimal EkKdv { get; set; }
        public decimal EkVergiOrani { get; set; }
        public decimal EkVergiTutari { get; set; }
        /// <summary>
        /// GirisCikisKodu is int? here, short? in CariHareketleri and decimal in BankaHareketleri.
        /// An explicit int-to-short cast silently wraps values outside the short range in an
        /// unchecked context.
        /// </summary>
        public int? GirisCikisKodu { get; set; }
        public int? PlasiyerId { get; set; }
        public string No { get; set; }
        public short? Turu { get; set; }
        public int? MalzemeSeriNoId { get; set; }
        public int? TeknikServisMalzemeId { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        /// <summary>
        /// EklemeZamani and DuzeltmeZamani are plain DateTime, so a line that never had them set
        /// reads DateTime.MinValue rather than null.
        /// </summary>
        public DateTime EklemeZamani { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string Aciklama { get; set; }
        public int PersonelId { get; set; }
        public int? CariHesapId { get; set; }
        public int? CariHesapSubeId { get; set; }
        public int TeklifId { get; set; }
        public string DetayAciklama { get; set; }
        public int SiparisId { get; set; }
        public string TevkifatKodu { get; set; }
        public string EkVergiKodu { get; set; }
        public string KapCinsi { get; set; }
        public decimal BorsaTescilUcretOrani { get; set; }
        public decimal SgkPrimKesintisiOrani { get; set; }
        public decimal GvStopajOrani { get; set; }
        public decimal GenelIsk1 { get; set; }
        public decimal GenelIskTutar1 { get; set; }
        public int IsTanimId { get; set; }
        public int IsTanimKalemDetayId { get; set; }
        /// <summary>
        /// All four Doviz members are nullable here, while Belgeler keeps its DovizKuru as a plain
        /// decimal.
        /// </summary>
        public decimal? DovizKuru { get; set; }
        public short? DovizTuru { get; set; }
        public decimal? DovizBirimFiyat { get; set; }
        public decimal? DovizGenelTutar { get; set; }
        public int OdemeId { get; set; }
        /// <summary>
        /// AmbarFisAltSatiri is a plain bool and AmbarFisiUstSatirId is int?, so the flag can be
        /// true while the id is null. The class enforces no link between them.
        /// </summary>
        public bool AmbarFisAltSatiri { get; set; }
        public string MalzemeSeriGuid { get; set; }
        public int? AmbarFisiUstSatirId { get; set; }
        public int? ProjeId { get; set; }
        public int IrsaliyeId { get; set; }
        public int? UrunAgaciIsEmriId { get; set; }
        public int? UrunAgaciOperasyonIsEmriId { get; set; }
        public int? LotId { get; set; }
        public int DekontId { get; set; }
        /// <summary>
        /// SeriYeniOlustu is a three-state bool?, so a check written as == true treats null like
        /// false.
        /// </summary>
        public bool? SeriYeniOlustu { get; set; }
    }
}
