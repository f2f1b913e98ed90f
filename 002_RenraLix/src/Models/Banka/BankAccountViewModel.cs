/*
 * Carries a bank status report: the request holds a date range and a bank account id, and each row
 * pairs foreign-currency debit, credit and balance with local debit and credit, plus company and
 * account names.
 */
using System;

namespace RenraLix.Models.Banka
{
    public class BankaDurumRaporuRequest
    {
        public DateTime BaslangicTarihi { get; set; }
        public DateTime BitisTarihi { get; set; }
        public int BankaHesapId { get; set; }
    }

    public class BankaDurumRaporuViewModel
    {
        public DateTime Tarih { get; set; }
        public string No { get; set; }
        public string Turu { get; set; }
        public string CariAdi { get; set; }
        public string Aciklama { get; set; }
        public string DovizTuru { get; set; }
        public decimal DovizliBorc { get; set; }
        public decimal DovizliAlacak { get; set; }
        public decimal DovizliBakiye { get; set; }
        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        public string SirketAdi { get; set; }
        public string HesapAdi { get; set; }
        public string HesapKodu { get; set; }
    }
}
