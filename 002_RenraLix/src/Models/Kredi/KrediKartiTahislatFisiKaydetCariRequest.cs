/*
 * Request body for saving a card collection slip for a Cari through a VisaPosId. It carries the
 * Tarih and Vade dates, the No and BelgeNo texts, local and foreign amounts with a currency code
 * and rate, a note and a GizliBelge flag.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediKartiTahislatFisiKaydetCariRequest
    {
        public int Id { get; set; }
        public int CariId { get; set; }
        public int VisaPosId { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime Vade { get; set; }
        public string No { get; set; }
        public string BelgeNo { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public string Aciklama { get; set; }
        public bool GizliBelge { get; set; }
    }
}
