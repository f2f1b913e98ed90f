/*
 * Keyed record of auto-properties with the key named ID and no logic.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Demirbaslar
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Kategori { get; set; }
        public bool? Aktif { get; set; }
        public DateTime? AlimTarihi { get; set; }
        /// <summary>
        /// OmurAy is a string, so a month count must be parsed before any arithmetic.
        /// </summary>
        public string OmurAy { get; set; }
        public decimal? AlisFiyati { get; set; }
        /// <summary>
        /// NetDegeri is int? and holds whole numbers only, while AlisFiyati is decimal?. A value
        /// such as 1234.56 fits AlisFiyati but needs conversion to go into NetDegeri.
        /// </summary>
        public int? NetDegeri { get; set; }
        public string SeriNo { get; set; }
        public string Aciklama1 { get; set; }
    }
}
