/*
 * Keyed record shaped like EIrsaliyeler but with sender fields and a CurrencyCode. Its only date
 * is IssueDate, which may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class EIrsaliyelerGelen
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public DateTime? IssueDate { get; set; }
        public string IrsaliyeNo { get; set; }
        public string UUID { get; set; }
        public decimal? TaxInclusiveAmount { get; set; }
        public decimal? TaxExclusiveAmount { get; set; }
        public string GonderenVkno { get; set; }
        public string GonderenUnvani { get; set; }
        public string TypeCode { get; set; }
        public string CurrencyCode { get; set; }
        public string ProfileID { get; set; }
        /// <summary>
        /// Pdf and XmlUbl are byte arrays that stay null until assigned.
        /// </summary>
        public byte[] Pdf { get; set; }
        public byte[] XmlUbl { get; set; }
    }
}
