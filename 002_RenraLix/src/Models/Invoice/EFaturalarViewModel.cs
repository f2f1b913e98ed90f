/*
 * Describes one e-invoice listing row. It holds identifiers, sender details, tax-inclusive and
 * tax-exclusive amounts and currency, followed by an approval group and a status group.
 */
using System;

namespace RenraLix.Models.Invoice
{
    public class EFaturalarViewModel
    {
        public string InvoiceNo { get; set; }

        public string UUID { get; set; }
        /// <summary>
        /// Nullable, so a row without a timestamp is allowed.
        /// </summary>
        public DateTime? TarihSaat { get; set; }
        public string InvoiceTypeCode { get; set; }
        public string GonderenUnvan { get; set; }
        public string GonderenVkno { get; set; }
        public decimal VergiDahilFiyat { get; set; }
        public decimal VergiHaricFiyat { get; set; }
        public string DovizTuru { get; set; }

        // Onay Bilgileri
        public bool Onaylandi { get; set; }
        public string Onaylayan { get; set; }
        /// <summary>
        /// Nothing here keeps this date consistent with Onaylandi, and each is set on its own.
        /// </summary>
        public DateTime? OnaylamaTarihi { get; set; }

        // Durum Bilgileri
        public bool GibeGonderildi { get; set; }
        public string DurumKodu { get; set; }
        public string DurumYazi { get; set; }
        /// <summary>
        /// An integer kept alongside the text status fields; its possible values are not defined in
        /// this class.
        /// </summary>
        public int BasariDurumu { get; set; }
    }
}
