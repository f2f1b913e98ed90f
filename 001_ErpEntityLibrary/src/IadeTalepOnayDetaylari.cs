/*
 * Keyed record of auto-properties for one row, linked through TalepId, with no logic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class IadeTalepOnayDetaylari
    {
        [Key]
        public int Id { get; set; }
        /// <summary>
        /// Apart from Id, TalepId is the only non-nullable int here, so it reads 0 until assigned.
        /// </summary>
        public int TalepId { get; set; }
        public int? SatirSira { get; set; }
        public int? MalzemeId { get; set; }
        public string MalzemeKodu { get; set; }
        public string MalzemeAdi { get; set; }
        public string Barkodu { get; set; }
        public string Brm { get; set; }
        /// <summary>
        /// The four quantity fields and the two row amounts are independent nullable decimals. The
        /// class derives none of them from another.
        /// </summary>
        public decimal? SatilanMiktar { get; set; }
        public decimal? IadeEdilebilirMiktar { get; set; }
        public decimal? TalepEdilenMiktar { get; set; }
        public decimal? OnaylananMiktar { get; set; }
        public decimal? DovBirimFiyat { get; set; }
        public decimal? TalepEdilenSatirTutari { get; set; }
        public decimal? OnaylananSatirTutari { get; set; }
        public string IadeNedeni { get; set; }
        public string SatirDetayMesaji { get; set; }
    }
}
