/*
 * Holds the fields sent to save a bank slip. The ids and Turu are plain ints, so an unset one
 * arrives as 0.
 */
using System;

namespace RenraLix.Models.Banka
{
    public class BankaFisiKaydetRequest
    {
        public int Id { get; set; }
        public int Turu { get; set; }
        public int CariId { get; set; }
        public int PlasiyerId { get; set; }
        public int BankaId { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime Vade { get; set; }
        public string No { get; set; }
        public decimal DovizTutar { get; set; }
        public decimal DovizKuru { get; set; }
        public int DovizTuru { get; set; }
        public string Aciklama { get; set; }
        public bool GizliBelge { get; set; }
        /// <summary>
        /// Tutar is nullable, unlike DovizTutar and DovizKuru, so an absent amount stays null
        /// instead of becoming zero.
        /// </summary>
        public decimal? Tutar { get; set; }
    }
}
