/*
 * A keyed row tied to a nullable MasaId and a required GarsonId, with MalzemeId, quantity, net and
 * Kdv-inclusive prices, totals, discount and Kdv values, four texts, and an optional AdisyonID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantAdisyonTemp
    {
        [Key]
        public int Id { get; set; }
        public int? MasaId { get; set; }
        public decimal? Miktar { get; set; }
        public int GarsonId { get; set; }
        public decimal? KdvOran { get; set; }
        public int? MalzemeId { get; set; }
        public decimal? FiyatNet { get; set; }
        public decimal? FiyatKdvli { get; set; }
        public decimal? Genel { get; set; }
        public decimal? Net { get; set; }
        /// <summary>
        /// IndirimOran is the only non-nullable amount here, so it reads 0 when unset, while
        /// IndirimTutar reads null.
        /// </summary>
        public decimal IndirimOran { get; set; }
        public decimal? IndirimTutar { get; set; }
        public string IndirimAciklama { get; set; }
        public decimal? KdvTutar { get; set; }
        public string OzellikAciklama { get; set; }
        public string OzellikAciklama2 { get; set; }
        public string OzellikAciklama3 { get; set; }
        public string OzellikAciklama4 { get; set; }
        public int? AdisyonID { get; set; }
    }
}
