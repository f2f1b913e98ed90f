using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KrediOdemePlani
    {
        [Key]
        public int Id { get; set; }
        public int? KrediId { get; set; }
        public int? TaksitNo { get; set; }
        public DateTime? Vade { get; set; }
        public int? TaksitTutari { get; set; }
        public int? AnaParaTutar { get; set; }
        public int? VergiTutari { get; set; }
        public int? OdenenTutar { get; set; }
        public string SirketKodu { get; set; }
        public string Aciklama { get; set; }
        public int? FaizTutari { get; set; }
    }
}
