/*
 * Keyed record of two strings. IlPlakaKodu is text, so a value like "06" keeps its leading zero.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Ilceler
    {
        [Key]
        public int ID { get; set; }
        public string IlPlakaKodu { get; set; }
        public string IlceAdi { get; set; }
    }
}
