/*
 * Data holder for one line under a service slip, linked by the non-nullable FisId, with Tur,
 * BirimFiyat, Miktar, MalzemeId and a Faturalandi flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TeknikServisFisDetaylari
    {
        [Key]
        public int Id { get; set; }
        public int FisId { get; set; }
        public int Tur { get; set; }
        /// <summary>
        /// BirimFiyat and Miktar are both nullable, so a caller computing a line total must handle
        /// null.
        /// </summary>
        public decimal? BirimFiyat { get; set; }
        public decimal? Miktar { get; set; }
        public int? MalzemeId { get; set; }
        public string Aciklama { get; set; }
        public int SektorKodu { get; set; }
        public bool Faturalandi { get; set; }
    }
}
