/*
 * Per-instalment row keyed by ID, tied to a HarcamaId by TaksitNo, with amount, due date, paid
 * flag and payment source ids.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KrediKartHarcamaDetay
    {
        [Key]
        public int ID { get; set; }
        public int KrediKartId { get; set; }
        public bool? Odendi { get; set; }
        /// <summary>
        /// Vade is non-nullable while Tarih is DateTime?. OdenenTutar is a plain decimal and Tutar
        /// a decimal?, so a new row reads 0 paid against a null amount.
        /// </summary>
        public DateTime Vade { get; set; }
        public int HarcamaId { get; set; }
        public DateTime? Tarih { get; set; }
        public int TaksitNo { get; set; }
        public decimal? Tutar { get; set; }
        public string Aciklama { get; set; }
        public int ProjeId { get; set; }
        public int OdemeKasaId { get; set; }
        public int OdemeBankaFisId { get; set; }
        public decimal OdenenTutar { get; set; }
    }
}
