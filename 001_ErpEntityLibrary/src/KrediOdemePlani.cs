/*
 * Instalment schedule row keyed by Id, referring to a loan by the nullable KrediId and ordered by
 * TaksitNo.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KrediOdemePlani
    {
        [Key]
        public int Id { get; set; }
        public int? KrediId { get; set; }
        public int? TaksitNo { get; set; }
        public DateTime? Vade { get; set; }
        public decimal? TaksitTutari { get; set; }
        /// <summary>
        /// Every amount here is decimal?. For example, AnaParaTutar + FaizTutari + VergiTutari is
        /// null if any one is null, and nothing here ties that sum to TaksitTutari.
        /// </summary>
        public decimal? AnaParaTutar { get; set; }
        public decimal? VergiTutari { get; set; }
        public decimal? OdenenTutar { get; set; }
        public string SirketKodu { get; set; }
        public string Aciklama { get; set; }
        public decimal? FaizTutari { get; set; }
    }
}
