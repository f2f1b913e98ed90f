/*
 * Keyed record of auto-properties with no behaviour. It holds sender and recipient fields, several
 * nullable amounts, status flags and the XmlUbl byte array.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class EfaturalarGelen
    {
        [Key]
        public int Id { get; set; }
        public string FaturaNo { get; set; }
        public string SirketKodu { get; set; }
        public DateTime? IssueDate { get; set; }
        public string UUID { get; set; }
        /// <summary>
        /// destinationUrn starts with a lowercase letter unlike its neighbours, so code that refers
        /// to it by name must use that exact case.
        /// </summary>
        public string destinationUrn { get; set; }
        public string GonderenVkno { get; set; }
        public string GonderenUnvani { get; set; }
        public string ProfileID { get; set; }
        /// <summary>
        /// Yazdirildi, Okundu, Kaydedildi and HariciYollaIptalEdildi are non-nullable bool, so each
        /// one reads false until it is set.
        /// </summary>
        public bool Yazdirildi { get; set; }
        public bool Okundu { get; set; }
        public bool Kaydedildi { get; set; }
        public bool HariciYollaIptalEdildi { get; set; }
        public string InvoiceTypeCode { get; set; }
        public string CurrencyCode { get; set; }
        public string AliciUnvani { get; set; }
        public decimal? PayableAmount { get; set; }
        public decimal? TaxExclusiveAmount { get; set; }
        public decimal? TaxInclusiveAmount { get; set; }
        public string Aciklamalar { get; set; }
        public string EnvelopeUUID { get; set; }
        public DateTime TarihSaat { get; set; }
        public bool DosylarVar { get; set; }
        public byte[] XmlUbl { get; set; }
        public bool? YoneticiOnayi { get; set; }
        public string YoneticiOnaylayan { get; set; }
        /// <summary>
        /// YoneticiOnayTarihi is non-nullable even though YoneticiOnayi can be null, so it holds
        /// DateTime.MinValue until assigned.
        /// </summary>
        public DateTime YoneticiOnayTarihi { get; set; }
        /// <summary>
        /// NetTutarYerel and KdvTutarYerel are separate nullable decimals. Nothing in this class
        /// computes them from the other amounts.
        /// </summary>
        public decimal? NetTutarYerel { get; set; }
        public decimal? KdvTutarYerel { get; set; }
    }
}
