/*
 * Data holder for one lot row keyed by ID. It records LOTNO, product, quantities, the BOLUMID,
 * BLOKID, RAFID and KATID location ids, the entering user and terminal, and production and
 * document dates.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TBL_DEPO_LOTURUNYERI
    {
        [Key]
        public int ID { get; set; }
        public string LOTNO { get; set; }
        public int? MalzemeID { get; set; }
        /// <summary>
        /// ANAMIKTAR is nullable while CIKANANAMIKTAR is not, so code that computes a remaining
        /// quantity must handle a null ANAMIKTAR.
        /// </summary>
        public decimal? ANAMIKTAR { get; set; }
        public decimal? BIRIMMIKTARI { get; set; }
        public decimal CIKANANAMIKTAR { get; set; }
        public string BELGENO { get; set; }
        public int TURU { get; set; }
        /// <summary>
        /// The four location ids are non-nullable ints, so an unset level reads as 0.
        /// </summary>
        public int BOLUMID { get; set; }
        public int BLOKID { get; set; }
        public int RAFID { get; set; }
        public int KATID { get; set; }
        public string ACIKLAMA { get; set; }
        public string URUNKODU { get; set; }
        public string GIRENTERMINAL { get; set; }
        public string GIRENKULLANICI { get; set; }
        /// <summary>
        /// URETIMTARIHI, BELGETARIHI and SKTDATE are non-nullable, so an unset date reads as
        /// default(DateTime) rather than null.
        /// </summary>
        public DateTime URETIMTARIHI { get; set; }
        public string URETIMPARTINO { get; set; }
        public string URUNADI { get; set; }
        /// <summary>
        /// KAPANDI is a plain bool and reads as false until it is set.
        /// </summary>
        public bool KAPANDI { get; set; }
        public decimal CARPAN { get; set; }
        public int KALEMSIRANO { get; set; }
        public DateTime BELGETARIHI { get; set; }
        public int BARKODBASIM { get; set; }
        public DateTime SKTDATE { get; set; }
    }
}
