/*
 * Input for saving a cash voucher. It holds a boolean Odeme flag, account, cash box and project
 * ids, amounts in local and foreign currency, the rate, dates, text and a hidden-document flag.
 */
using System;

namespace RenraLix.Models.Kasa
{
    public class KasaFisiKaydetRequest
    {
        public int Id { get; set; }
        public int ProjeId { get; set; }
        public bool Odeme { get; set; }
        public int CariId { get; set; }
        public int KasaId { get; set; }
        public DateTime Tarih { get; set; }
        public string No { get; set; }
        public string BelgeNo { get; set; }
        /// <summary>
        /// Tutar, DovizTutar and DovizKuru are all sent, and nothing here works out one from the
        /// others.
        /// </summary>
        public decimal Tutar { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public string Aciklama { get; set; }
        public bool GizliBelge { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime Vade { get; set; }
    }
}
