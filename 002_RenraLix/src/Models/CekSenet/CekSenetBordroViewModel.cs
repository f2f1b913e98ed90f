/*
 * Carries one bordro line with the party, document, debtor, bank, amount and currency fields.
 * IsSenet and BordroTuru tell lines apart, and GirisCekSenetId optionally links the line to an
 * entry card.
 */
using System;

namespace RenraLix.Models.CekSenet
{
    public class CekSenetBordroViewModel
    {
        public int BordroId { get; set; }
        public string No { get; set; }
        public int CariId { get; set; }
        public int PlasiyerId { get; set; }
        public int ProjeId { get; set; }
        public DateTime Tarih { get; set; }
        public string BelgeNo { get; set; }
        public string Ozelkod { get; set; }
        public string BorcluAdi { get; set; }
        public string BorcluVkno { get; set; }
        public string SeriNo { get; set; }
        public string OdemeYeri { get; set; }
        /// <summary>
        /// Tarih and Vade are non-nullable, so an unset value reads as DateTime.MinValue and cannot
        /// be told apart from a real date.
        /// </summary>
        public DateTime Vade { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public string Banka { get; set; }
        public int BankaId { get; set; }
        public string BankaHesap { get; set; }
        public string BankaIban { get; set; }
        public bool GizliBelge { get; set; }
        public bool IsSenet { get; set; }
        /// <summary>
        /// This is nullable, while GirisCekSenetId in the outgoing request types is a plain int.
        /// Copying it into a request therefore needs an explicit choice for the null case.
        /// </summary>
        public int? GirisCekSenetId { get; set; }
        public int BordroTuru { get; set; }
    }
}
