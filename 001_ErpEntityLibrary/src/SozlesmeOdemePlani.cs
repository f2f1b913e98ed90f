/*
 * Data holder for one installment row of a payment plan, tied to its parent by the nullable
 * SozlesmeId and numbered by TaksitNo.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class SozlesmeOdemePlani
    {
        [Key]
        public int Id { get; set; }
        public int? SozlesmeId { get; set; }
        /// <summary>
        /// OdenenTutar and TaksitTutari are separate nullable amounts, so callers compute any
        /// remaining balance and must handle null.
        /// </summary>
        public decimal? OdenenTutar { get; set; }
        public int? TaksitNo { get; set; }
        public string SirketKodu { get; set; }
        public string BolumKodu { get; set; }
        public string Aciklama { get; set; }
        public decimal? TaksitTutari { get; set; }
        public string OdemeKodu { get; set; }
        public int? DovizTuru { get; set; }
        public DateTime? Vade { get; set; }
        public string TaksitTipi { get; set; }
        /// <summary>
        /// OdemeKasaHareketId and OdemeCariFisHareketId are non-nullable, so 0 rather than null
        /// marks a link that has not been set.
        /// </summary>
        public int OdemeKasaHareketId { get; set; }
        public int OdemeCariFisHareketId { get; set; }
    }
}
