/*
 * Barcode row keyed by ID linking a Barkod string to a nullable MalzemeId and unit position
 * BirimSira.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeBarkodlari
    {
        [Key]
        public int ID { get; set; }
        public string Barkod { get; set; }
        public string SirketKodu { get; set; }
        public int? MalzemeId { get; set; }
        public int? BirimSira { get; set; }
    }
}
