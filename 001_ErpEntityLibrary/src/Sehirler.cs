/*
 * Data holder for one Sehirler row: an integer ID, SehirAdi text and a nullable PlakaNo.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Sehirler
    {
        [Key]
        public int ID { get; set; }
        public string SehirAdi { get; set; }
        public int? PlakaNo { get; set; }
    }
}
