/*
 * Carries a report's start and end dates and a KasaIdleri array to filter by, with no behaviour of
 * its own.
 */
using System;

namespace RenraLix.Models.Kasa
{
    public class KasaDurumRaporuRequest
    {
        public DateTime BaslangicTarihi { get; set; }
        public DateTime BitisTarihi { get; set; }
        public int[] KasaIdleri { get; set; }
    }
}
