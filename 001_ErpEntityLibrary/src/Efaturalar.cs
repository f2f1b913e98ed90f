/*
 * Keyed record of auto-properties with no logic. It holds document identifiers, amounts, status
 * text and the XmlUbl byte array.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Efaturalar
    {
        [Key]
        public int Id { get; set; }
        public string FaturaNo { get; set; }
        public byte[] XmlUbl { get; set; }
        public string SirketKodu { get; set; }
        public string ProfileID { get; set; }
        public string UUID { get; set; }
        public DateTime TarihSaat { get; set; }
        public string InvoiceTypeCode { get; set; }
        public bool? Earsiv { get; set; }
        public DateTime? IssueDate { get; set; }
        public decimal? TaxInclusiveAmount { get; set; }
        public decimal? TaxExclusiveAmount { get; set; }
        public string AliciUnvani { get; set; }
        public string AliciVkno { get; set; }
        public bool? YoneticiOnayi { get; set; }
        /// <summary>
        /// YoneticiOnayi is bool? but YoneticiOnayTarihi is non-nullable. A row whose YoneticiOnayi
        /// is null or false therefore still carries a date, DateTime.MinValue unless one is
        /// assigned.
        /// </summary>
        public DateTime YoneticiOnayTarihi { get; set; }
        public string YoneticiOnaylayan { get; set; }
        public bool? GibeGonderildi { get; set; }
        public string DurumKodu { get; set; }
        public string DurumYazi { get; set; }
        /// <summary>
        /// Yazdirildi and DosylarVar are plain bool and read false when unset, while Earsiv and
        /// GibeGonderildi can also be null as a third state.
        /// </summary>
        public bool Yazdirildi { get; set; }
        public bool DosylarVar { get; set; }
    }
}
