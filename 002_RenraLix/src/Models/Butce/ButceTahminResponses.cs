/*
 * Describes budget estimate results and budget movement listings. A movements view groups its rows
 * under one Kodu and Adi pair, and each row carries plain and Kdvli amounts side by side.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Butce
{
    public class ButceTahminViewModel
    {
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public string Tur { get; set; }
        public string HedefTuru { get; set; }
        public decimal HedefTutar { get; set; }
        public decimal GerceklesenTutar { get; set; }
        /// <summary>
        /// GerceklesmeOrani is nullable while HedefTutar and GerceklesenTutar are not, so a result
        /// can carry both amounts and no ratio.
        /// </summary>
        public decimal? GerceklesmeOrani { get; set; }
        public bool? Onaylandi { get; set; }
        public string Aciklama { get; set; }
    }

    public class ButceHareketleriViewModel
    {
        public string Kodu { get; set; }
        public string Adi { get; set; }
        /// <summary>
        /// Hareketler has no initializer, so it stays null until it is assigned.
        /// </summary>
        public List<ButceHareketSatirViewModel> Hareketler { get; set; }
    }

    public class ButceHareketSatirViewModel
    {
        public string Tur { get; set; }
        public int? Id { get; set; }
        public int? BelgeId { get; set; }
        public DateTime? Tarih { get; set; }
        public string No { get; set; }
        public string Aciklama { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        /// <summary>
        /// Each row keeps Kdvli variants of debit, credit and balance next to the plain ones.
        /// </summary>
        public decimal KdvliBorc { get; set; }
        public decimal KdvliAlacak { get; set; }
        public decimal Bakiye { get; set; }
        public decimal KdvliBakiye { get; set; }
        public string CariKodu { get; set; }
        public string CariAdi { get; set; }
    }
}
