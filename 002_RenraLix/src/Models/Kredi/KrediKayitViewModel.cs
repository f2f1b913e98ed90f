/*
 * Read shape for a credit record. It holds the header data (number, date, type, bank account,
 * rates, amount, currency) plus totals, remaining amounts, installment figures and a Durum text.
 * The type itself computes none of these.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediKayitViewModel
    {
        public int Id { get; set; }
        public string No { get; set; }
        public DateTime Tarih { get; set; }
        public int Turu { get; set; }
        public string TuruSozel { get; set; }
        public int TaksitSayisi { get; set; }
        public int BankaHesapId { get; set; }
        public string BankaHesapAdi { get; set; }
        public decimal FaizOrani { get; set; }
        public decimal VergiOrani { get; set; }
        public decimal Tutar { get; set; }
        public string Aciklama { get; set; }
        /// <summary>
        /// DovizTuru is typed decimal here, while other models in this document use int or short,
        /// so copying it across needs an explicit cast.
        /// </summary>
        public decimal DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public decimal ToplamTaksitTutari { get; set; }
        public decimal OdenenTaksitTutari { get; set; }
        public decimal KalanAnaPara { get; set; }
        public decimal KalanTutar { get; set; }
        public decimal KalanAnaParaTRY { get; set; }
        public string DovizTuruSozel { get; set; }
        public decimal IlkTaksitTutari { get; set; }
        /// <summary>
        /// IlkTaksitTarihi is nullable, so a record can lack a first installment date.
        /// SonrakiTaksitOdemeTarihi is typed object and can hold any value, including null.
        /// </summary>
        public DateTime? IlkTaksitTarihi { get; set; }
        public decimal AylikTaksitTutari { get; set; }
        public int KalanTaksitSayisi { get; set; }
        public object SonrakiTaksitOdemeTarihi { get; set; }
        public string Durum { get; set; }
    }
}
