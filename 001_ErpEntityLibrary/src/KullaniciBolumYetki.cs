/*
 * Row keyed by ID linking a KullaniciId to a SirketNo and BolumNo pair, with a three-state
 * YetkiVar flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KullaniciBolumYetki
    {
        [Key]
        public int ID { get; set; }
        public int KullaniciId { get; set; }
        public bool? YetkiVar { get; set; }
        public string SirketNo { get; set; }
        public string BolumNo { get; set; }
    }
}
