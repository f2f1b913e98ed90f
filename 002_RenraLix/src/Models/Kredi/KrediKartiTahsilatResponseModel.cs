/*
 * Response shape for a card collection record. It returns the Cari and VisaPos ids with their
 * names and codes, the dates, the amounts in local and foreign currency, and the currency code
 * with its text form.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediKartiTahsilatResponseModel
    {
        public int Id { get; set; }
        public string No { get; set; }
        public int CariId { get; set; }
        public string CariAdi { get; set; }
        public string CariKodu { get; set; }
        public int VisaPosId { get; set; }
        public string VisaPosAdi { get; set; }
        public string VisaPosKodu { get; set; }
        public DateTime Tarih { get; set; }
        public DateTime Vade { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutari { get; set; }
        public int DovizTuru { get; set; }
        public string DovizTuruYazi { get; set; }
        public decimal DovizKuru { get; set; }
        /// <summary>
        /// Komisyon is a separate decimal and is not computed from Tutar anywhere in this type;
        /// GizliBelge is returned alongside it.
        /// </summary>
        public bool GizliBelge { get; set; }
        public decimal Komisyon { get; set; }
    }
}
