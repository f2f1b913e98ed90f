/*
 * A keyed row that joins three required integer references, KasaFisId, CariFisId and SenetId, with
 * a nullable decimal TahsilatTutari.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ParcaliSenetTahsilati
    {
        [Key]
        public int ID { get; set; }
        public int KasaFisId { get; set; }
        public int CariFisId { get; set; }
        public decimal? TahsilatTutari { get; set; }
        public int SenetId { get; set; }
    }
}
