/*
 * Card spending row with amounts in local and foreign currency, instalment and deferral counts,
 * and links to other records as int ids. It also holds who added the row and accounting state.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KrediKartHarcama
    {
        /// <summary>
        /// The key here is HarcamaId rather than Id, set by [Key].
        /// </summary>
        [Key]
        public int HarcamaId { get; set; }
        public string SirketKodu { get; set; }
        public int CariFisId { get; set; }
        public int BankaHareketId { get; set; }
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public int KrediKartId { get; set; }
        public int CariId { get; set; }
        public int? TaksitSayisi { get; set; }
        public DateTime? Tarih { get; set; }
        public string Aciklama { get; set; }
        public string No { get; set; }
        public decimal? Tutar { get; set; }
        public int? ErtelemeSayisi { get; set; }
        /// <summary>
        /// DovizTutari, DovizKuru and DovizTuru are non-nullable while Tutar is decimal?, so a new
        /// row shows 0 in the currency fields but null in Tutar.
        /// </summary>
        public decimal DovizTutari { get; set; }
        public decimal DovizKuru { get; set; }
        public int DovizTuru { get; set; }
        public bool Devir { get; set; }
        public int ProjeId { get; set; }
        public int IslemFisiMuhasebeHesapId { get; set; }
        /// <summary>
        /// MuhasebeFisId and Muhasebelesti are both nullable and stored independently; the class
        /// does not require them to agree.
        /// </summary>
        public int? MuhasebeFisId { get; set; }
        public bool? Muhasebelesti { get; set; }
    }
}
