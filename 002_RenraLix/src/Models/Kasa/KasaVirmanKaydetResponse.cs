/*
 * Holds two save responses. One returns a message and the created voucher ids in a list that
 * starts empty; the dated variant returns success, a message and a voucher count.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Kasa
{
    public class KasaVirmanKaydetResponse
    {
        public string Mesaj { get; set; }
        public List<int> FisIdleri { get; set; } = new();
    }

    public class TarihliKasaVirmanKaydetResponse
    {
        public bool Success { get; set; }
        public string Mesaj { get; set; }
        public int FisSayisi { get; set; }
    }
}
