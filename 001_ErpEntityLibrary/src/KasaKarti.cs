/*
 * Cash register card keyed by ID, with codes, name, authority code, currency, a three-state Aktif
 * flag and a lock date.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KasaKarti
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public string KasaKodu { get; set; }
        public string OzelKodu { get; set; }
        public string Adi { get; set; }
        public string YetkiKodu { get; set; }
        public short? DovizTuru { get; set; }
        public bool? Aktif { get; set; }
        /// <summary>
        /// This is nullable, so a register may carry no lock date at all;
        /// KasaGecmisiKilitliException is documented against this value.
        /// </summary>
        public DateTime? KilitTarihi { get; set; }
    }
}
