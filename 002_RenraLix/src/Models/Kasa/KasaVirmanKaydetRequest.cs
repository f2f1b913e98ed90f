/*
 * Request for moving money between cash boxes. A header names the warehouse, market account,
 * description and an optional date, and there is one row per source-to-target transfer.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Kasa
{
    public class KasaVirmanKaydetRequest
    {
        public string AmbarKodu { get; set; }
        public int MarketCariId { get; set; }
        public string MarketCariKodu { get; set; }
        public string MarketCariAdi { get; set; }
        public string Aciklama { get; set; }
        public DateTime? Tarih { get; set; }
        /// <summary>
        /// Starts as an empty list, so a request with no rows is empty rather than null.
        /// </summary>
        public List<KasaVirmanSatirRequest> Satirlar { get; set; } = new();
    }

    /// <summary>
    /// Each row carries its own currency and rate, so the rows in one request can use different
    /// currencies.
    /// </summary>
    public class KasaVirmanSatirRequest
    {
        public int KaynakKasaId { get; set; }
        public int HedefKasaId { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
    }
}
