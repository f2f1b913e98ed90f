/*
 * Keyed record in which every field except Id is nullable. Muhasebelesti and MuhasebeFisId are set
 * independently, and nothing here ties one to the other.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class DekontFisleri
    {
        [Key]
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public bool? Muhasebelesti { get; set; }
        public int? MuhasebeFisId { get; set; }
        public short? Turu { get; set; }
        public string No { get; set; }
        public string Aciklama { get; set; }
    }
}
