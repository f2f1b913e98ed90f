/*
 * Holds one row keyed by Id: strings Kodu and Adi, and required decimals Pay and Payda, each 0
 * when unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TevkifatKodlari
    {
        [Key]
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public decimal Pay { get; set; }
        public decimal Payda { get; set; }
    }
}
