/*
 * A keyed row that ties CariHareketId and TaksitOdemeKasaFisId to two nullable decimal amounts,
 * KapananTutar and KapananDovizTutar.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class OdemeHareketleri
    {
        [Key]
        public int Id { get; set; }
        public int CariHareketId { get; set; }
        public decimal? KapananTutar { get; set; }
        public decimal? KapananDovizTutar { get; set; }
        public int TaksitOdemeKasaFisId { get; set; }
    }
}
