/*
 * Row keyed by ID linking a KullaniciId to a Program string, with nullable Oku and Cikar flags.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KullaniciYetkileri
    {
        [Key]
        public int ID { get; set; }
        public int KullaniciId { get; set; }
        public string Program { get; set; }
        public bool? Oku { get; set; }
        public bool? Cikar { get; set; }
    }
}
