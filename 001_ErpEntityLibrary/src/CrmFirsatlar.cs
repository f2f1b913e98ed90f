/*
 * Plain record keyed by Id through [Key]. It holds nullable links and an amount, free text, an
 * optional byte array in Ek, and two location values stored as strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CrmFirsatlar
    {
        [Key]
        public int Id { get; set; }
        public int? CariHesapId { get; set; }
        public int? PotansiyelMusteriId { get; set; }
        public string FırsatKonusu { get; set; }
        public string Detay { get; set; }
        public byte[] Ek { get; set; }
        public decimal? HedefCiro { get; set; }
        public string KonumLan { get; set; }
        public string KonumLat { get; set; }
    }
}
