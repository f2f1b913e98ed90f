/*
 * A keyed header row that carries SIRKETNO, insert and update audit fields, ADI, URUN_GRUP and
 * HEDEF_TUR strings, three nullable flags, an optional date range, a nullable PRIMID and a
 * nullable decimal HEDEF_TOP.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class REPORT_TBL_RAPORHEDEF
    {
        [Key]
        public int ID { get; set; }
        public string SIRKETNO { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int? EkleyenKullaniciId { get; set; }
        public DateTime EklemeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int? DuzeltenKullaniciId { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string ADI { get; set; }
        public string URUN_GRUP { get; set; }
        public string HEDEF_TUR { get; set; }
        public bool? TAKIPTE { get; set; }
        public bool? LISTE_DISI { get; set; }
        public bool? ANA_HEDEF { get; set; }
        /// <summary>
        /// TARIH_BAS and TARIH_BIT are nullable independently, so a row can hold one bound, both
        /// bounds or neither.
        /// </summary>
        public DateTime? TARIH_BAS { get; set; }
        public DateTime? TARIH_BIT { get; set; }
        public int? PRIMID { get; set; }
        public decimal? HEDEF_TOP { get; set; }
    }
}
