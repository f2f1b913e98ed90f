/*
 * Keyed record of auto-properties with no behaviour. It holds identifier, recipient and status
 * strings, two nullable decimal amounts and two byte arrays.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class EIrsaliyeler
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public DateTime? IssueDate { get; set; }
        public bool? GibeGonderildi { get; set; }
        public string IrsaliyeNo { get; set; }
        public string ProfileID { get; set; }
        public string UUID { get; set; }
        public string AliciUnvani { get; set; }
        public string AliciVkno { get; set; }
        /// <summary>
        /// IssueDate may be null, but TarihSaat is non-nullable and reads DateTime.MinValue when
        /// never set.
        /// </summary>
        public DateTime TarihSaat { get; set; }
        public string TypeCode { get; set; }
        public decimal? TaxInclusiveAmount { get; set; }
        public decimal? TaxExclusiveAmount { get; set; }
        public string DurumKodu { get; set; }
        public string DurumYazi { get; set; }
        /// <summary>
        /// Pdf and XmlUbl hold raw bytes and stay null until assigned.
        /// </summary>
        public byte[] Pdf { get; set; }
        public byte[] XmlUbl { get; set; }
    }
}
