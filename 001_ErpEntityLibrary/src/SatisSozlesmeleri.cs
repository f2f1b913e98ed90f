/*
 * Data holder for one SatisSozlesmeleri row keyed by Id, with customer text, status, installment
 * settings and an optional TeklifId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class SatisSozlesmeleri
    {
        [Key]
        public int Id { get; set; }
        public int? CariId { get; set; }
        public string SirketKodu { get; set; }
        public string No { get; set; }
        /// <summary>
        /// Durumu is an int and DurumYazi is text, so both must be set together for them to agree.
        /// </summary>
        public int Durumu { get; set; }
        public string DurumYazi { get; set; }
        public DateTime? Tarih { get; set; }
        public string Aciklama { get; set; }
        public string CariAdi { get; set; }
        public string Tel { get; set; }
        public string IkemetgahAdres { get; set; }
        public string Email { get; set; }
        public string Meslek { get; set; }
        /// <summary>
        /// VadeliTutarToplami and TaksitSayisi are non-nullable and default to 0; code that splits
        /// the total across installments must handle a TaksitSayisi of 0.
        /// </summary>
        public decimal VadeliTutarToplami { get; set; }
        public int TaksitSayisi { get; set; }
        public int? TeklifId { get; set; }
        public DateTime? TaksitBaslangici { get; set; }
    }
}
