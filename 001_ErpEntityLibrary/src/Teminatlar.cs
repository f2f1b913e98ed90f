/*
 * Holds one row keyed by ID with an int Durumu and an optional BankaId and Tutar.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Teminatlar
    {
        [Key]
        public int ID { get; set; }
        public int Durumu { get; set; }
        public int? BankaId { get; set; }
        public decimal? Tutar { get; set; }
    }
}
