/*
 * One row of a payment plan: installment number, due date, total, principal and interest parts,
 * paid amount and status.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediOdemePlaniViewModel
    {
        public int Id { get; set; }
        public string Aciklama { get; set; }
        public decimal TaksitTutari { get; set; }
        public decimal AnaParaTutar { get; set; }
        public decimal FaizTutari { get; set; }
        public DateTime Vade { get; set; }
        public int TaksitNo { get; set; }
        public decimal OdenenTutar { get; set; }
        /// <summary>
        /// Durum has an internal setter, so only code in this assembly can assign it.
        /// </summary>
        public string Durum { get; internal set; }
    }
}
