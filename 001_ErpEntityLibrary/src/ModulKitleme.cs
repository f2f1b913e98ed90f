/*
 * A record keyed by ID through [Key], pairing SirketKodu and an integer KitlenenModul with two
 * non-nullable DateTime bounds.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ModulKitleme
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public int KitlenenModul { get; set; }
        public DateTime Baslangic { get; set; }
        public DateTime Bitis { get; set; }
    }
}
