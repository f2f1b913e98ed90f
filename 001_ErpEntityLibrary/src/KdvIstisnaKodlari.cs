/*
 * Lookup row keyed by Id that pairs a Kodu with its Adi, with TamIstisna as a three-state bool?
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KdvIstisnaKodlari
    {
        [Key]
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public bool? TamIstisna { get; set; }
    }
}
