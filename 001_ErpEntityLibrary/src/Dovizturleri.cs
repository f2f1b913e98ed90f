/*
 * Keyed record whose DovizTuru is a non-nullable short, limited to -32768 through 32767 and
 * reading 0 when unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Dovizturleri
    {
        [Key]
        public int ID { get; set; }
        public short DovizTuru { get; set; }
        public string Aciklama { get; set; }
        public string MerkezBankasıKodu { get; set; }
        public string Secim { get; set; }
    }
}
