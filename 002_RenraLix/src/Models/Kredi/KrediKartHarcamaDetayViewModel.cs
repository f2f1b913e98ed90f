/*
 * Data holder for one installment line: number, date, texts, card and Cari names, amount, payment
 * status and paid amount.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediKartHarcamaDetayViewModel
    {
        public int TaksitNo { get; set; }
        public DateTime TaksitTarihi { get; set; }
        public string Aciklama { get; set; }
        public string KartAdi { get; set; }
        public string CariAdi { get; set; }
        public decimal Tutar { get; set; }
        public string OdemeDurumu { get; set; }
        public decimal OdenenTutar { get; set; }
        /// <summary>
        /// The internal setter lets only code in this assembly assign HarcamaId, while any caller
        /// can read it.
        /// </summary>
        public int HarcamaId { get; internal set; }
    }
}
