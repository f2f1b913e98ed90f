/*
 * Data holder for one line of a Teklifler record, linked through the nullable TeklifId. Its fields
 * largely match SiparisDetaylari, without KayitTarihi and the two Gerceklesen quantities, and with
 * different nullability, so code that copies values between the two must turn null into a value
 * wherever the target is non-nullable. Totals such as Net and GenelTutar are stored, not computed,
 * here.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TeklifDetaylari
    {
        [Key]
        public int ID { get; set; }
        public int? MalzemeId { get; set; }
        public int? TeklifId { get; set; }
        public string SirketKodu { get; set; }
        public int TeknikServisMalzemeId { get; set; }
        public string AmbarKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public string No { get; set; }
        public string BolumKodu { get; set; }
        public decimal? Miktar { get; set; }
        public string Brm { get; set; }
        public decimal BrmCarpani { get; set; }
        public decimal? BrmFiyati { get; set; }
        public decimal? AnaMiktari { get; set; }
        public decimal? KdvOran { get; set; }
        public int BrmSira { get; set; }
        public string Aciklama { get; set; }
        public decimal? Brut { get; set; }
        public decimal EkKdv { get; set; }
        public int? PlasiyerId { get; set; }
        public decimal GirisCikisKodu { get; set; }
        /// <summary>
        /// Isk1 to Isk3 are nullable here but Isk4 to Isk6 are not, so an unset Isk2 reads as null
        /// while an unset Isk5 reads as 0.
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
        public decimal? Isk6Tutar { get; set; }
        public decimal? IskTutari { get; set; }
        public decimal? Net { get; set; }
        public decimal Masraf { get; set; }
        public string DetayAciklama { get; set; }
        public decimal? Kdv { get; set; }
        public decimal GenelIsk1 { get; set; }
        public decimal GenelIskTutar1 { get; set; }
        public decimal? GenelTutar { get; set; }
        public int IsTanimId { get; set; }
        public short? Turu { get; set; }
        /// <summary>
        /// TevfikatPay and TevfikatPayda are non-nullable here, unlike on SiparisDetaylari, so an
        /// unset TevfikatPayda is 0 and any division by it needs a zero check.
        /// </summary>
        public decimal TevfikatPay { get; set; }
        public decimal TevfikatPayda { get; set; }
        public decimal? TevfikatTutar { get; set; }
        public string TevkifatKodu { get; set; }
        /// <summary>
        /// DovizKuru, DovizBirimFiyat and OdemeId are nullable here but non-nullable on
        /// SiparisDetaylari, and DovizTuru is short? here but int there.
        /// </summary>
        public decimal? DovizKuru { get; set; }
        public short? DovizTuru { get; set; }
        public decimal? DovizBirimFiyat { get; set; }
        public decimal? DovizGenelTutar { get; set; }
        public int? OdemeId { get; set; }
        public int? MalzemeSeriNoId { get; set; }
    }
}
