/*
 * Response shape for a card spending record. It returns the Cari and KrediKarti ids together with
 * their display names and codes, the installment and deferral counts, the date and note, and
 * amounts in Tutar and in a foreign currency.
 */
using System;

namespace RenraLix.Models.Kredi
{
    public class KrediKartiHarcamaResponseModel
    {
        public int HarcamaId { get; set; }
        public string No { get; set; }
        public int CariId { get; set; }
        public string CariAdi { get; set; }
        public string CariKodu { get; set; }
        public int KrediKartiId { get; set; }
        public string KrediKartiAdi { get; set; }
        public int TaksitSayisi { get; set; }
        public int ErtelemeSayisi { get; set; }
        public DateTime Tarih { get; set; }
        public string Aciklama { get; set; }
        public decimal Tutar { get; set; }
        public decimal DovizTutari { get; set; }
        /// <summary>
        /// DovizTuru is an int code, and DovizTuruYazi carries a text form beside it; DovizKuru
        /// pairs with DovizTutari.
        /// </summary>
        public int DovizTuru { get; set; }
        public string DovizTuruYazi { get; set; }
        public decimal DovizKuru { get; set; }
        public int CariFisId { get; set; }
        public int BankaHareketId { get; set; }
    }
}
