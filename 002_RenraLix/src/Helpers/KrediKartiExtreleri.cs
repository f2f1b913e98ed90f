/*
 * Holds one credit-card statement entry: amount, card name, card number and date.
 */
using System;
using System.Web;

namespace RenraLix.Helpers
{
    public class KrediKartiExtreleri
    {
        public decimal ExtreTutar { get; set; }
        public string KartAdi { get; set; }
        public string KartNo { get; set; }
        public DateTime Tarih { get; set; }
    }
}
