/*
 * Header row for one production work order, with customer and material ids and names, quantity
 * with unit and unit factor, and four optional dates.
 */
using System;

namespace RenraLix.Models.Uretim
{
    public class UrunAgaciUretimIsEmriViewModel
    {
        public int Id { get; set; }
        public string No { get; set; }
        public string CariAdi { get; set; }
        public int CariId { get; set; }
        public string MalzemeAdi { get; set; }
        public int MalzemeId { get; set; }
        public string Aciklama { get; set; }
        public decimal Miktar { get; set; }
        public decimal AnaMiktari { get; set; }
        public string Birim { get; set; }
        public decimal BrmCarpani { get; set; }
        public DateTime? TerminTarihi { get; set; }
        public DateTime? Tarih { get; set; }
        public DateTime? BaslamaZamani { get; set; }
        public DateTime? BitirmeZamani { get; set; }

        /// <summary>
        /// ToplamDakika, MalzemeKodu and CariKodu have internal setters, so outside code can only
        /// read them.
        /// </summary>
        public decimal ToplamDakika { get; internal set; }
        public string MalzemeKodu { get; internal set; }
        public string CariKodu { get; internal set; }
    }
}
