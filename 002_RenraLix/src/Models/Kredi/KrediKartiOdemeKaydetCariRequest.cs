/*
 * Request body for saving a card payment against a Cari, with TaksitSayisi, date, note, amount in
 * Tutar and DovizTutar, and the DovizTuru code and DovizKuru rate.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediKartiOdemeKaydetCariRequest
    {
        public int Id { get; set; }
        public string No { get; set; }
        public int CariId { get; set; }
        public int KrediKartiId { get; set; }
        public int TaksitSayisi { get; set; }
        /// <summary>
        /// The initializer sets Erteleme to 0 when the caller leaves it unset, which matches the
        /// int default.
        /// </summary>
        public int Erteleme { get; set; } = 0;
        public DateTime Tarih { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }

    }
}
