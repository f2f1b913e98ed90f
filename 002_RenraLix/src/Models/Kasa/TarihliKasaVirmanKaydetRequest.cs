/*
 * Date-range variant of the cash transfer request. Instead of rows it gives non-nullable start and
 * end dates, under the same warehouse and market account header.
 */
using System;

namespace RenraLix.Models.Kasa
{
    public class TarihliKasaVirmanKaydetRequest
    {
        public string AmbarKodu { get; set; }
        public int MarketCariId { get; set; }
        public string MarketCariKodu { get; set; }
        public string MarketCariAdi { get; set; }
        public DateTime BaslangicTarihi { get; set; }
        public DateTime BitisTarihi { get; set; }
        public string Aciklama { get; set; }
    }
}
