/*
 * Entity keyed by ID for one CekSenetHareketleri record. It links a BordroId and a CekSenetId,
 * with OncekiDurum and SonrakiDurumu, Borclu and Banka text, and Tutar with DovizTutari.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CekSenetHareketleri
    {
        [Key]
        public int ID { get; set; }
        public int? BordroId { get; set; }
        public string SirketKodu { get; set; }
        public int? CekSenetId { get; set; }
        /// <summary>
        /// Cek and Senet are separate bool? flags, so a record can have both, neither, or null in
        /// either. The class does not make them exclusive.
        /// </summary>
        public bool? Cek { get; set; }
        public int? SonrakiDurumu { get; set; }
        /// <summary>
        /// OncekiDurum is short? while SonrakiDurumu is int?, so copying a SonrakiDurumu into
        /// OncekiDurum needs an explicit cast.
        /// </summary>
        public short? OncekiDurum { get; set; }
        public string Aciklama { get; set; }
        public string Banka { get; set; }
        public string BankaHesapNo { get; set; }
        public string BankaIBAN { get; set; }
        public int? BankaId { get; set; }
        public string BorcluAdi { get; set; }
        public string BorcluVergiNoTckNo { get; set; }
        public DateTime? Tarih { get; set; }
        public int CariId { get; set; }
        public int? PlasiyerId { get; set; }
        public string BolumKodu { get; set; }
        public int? CekSenetTuru { get; set; }
        public bool? Senet { get; set; }
        public int ProjeId { get; set; }
        /// <summary>
        /// Tutar is a plain decimal here, unlike the nullable DovizTutari and the nullable Tutar on
        /// CekSenetBordrolari.
        /// </summary>
        public decimal Tutar { get; set; }
        public decimal? DovizTutari { get; set; }
        public int? DovizTuru { get; set; }
        public int KasaFisId { get; set; }
        public int Tur { get; set; }
        public int CariHesapFisId { get; set; }
        public int? BankHarId { get; set; }
    }
}
