/*
 * Entity keyed by ID that pairs a CariHareketBorcId with a CariHareketAlacakId, both plain int.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CariOzelHesap
    {
        [Key]
        public int ID { get; set; }
        public int CariHareketBorcId { get; set; }
        public int CariHareketAlacakId { get; set; }
    }
}
