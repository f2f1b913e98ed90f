/*
 * Has the same shape as GirisCekKartiViewModel, with every value type nullable, plus Kefil1,
 * Kefil2 and Pul. Its four bank members have internal setters, so code outside this assembly can
 * read them but not assign them.
 */
using System;

namespace RenraLix.Models.CekSenet
{
    public class GirisSenetKartiViewModel
    {
        public long Id { get; set; }
        public short? Tur { get; set; }
        public short? Durumu { get; set; }
        public int? CariId { get; set; }
        public string CariAdi { get; set; }
        public int? ProjeId { get; set; }
        public DateTime? GirisTarihi { get; set; }
        public DateTime? Vade { get; set; }
        public string No { get; set; }
        public string SeriNo { get; set; }
        public string Ozelkod { get; set; }
        public string Aciklama { get; set; }
        public string BorcluAdi { get; set; }
        public string BorcluVkno { get; set; }
        public string OdemeYeri { get; set; }
        public decimal? Tutar { get; set; }
        public decimal? DovizTutar { get; set; }
        public int? DovizTuru { get; set; }
        public string DovizTuruYazi { get; set; }
        public decimal? DovizKuru { get; set; }
        public bool? GizliBelge { get; set; }
        public string Kefil1 { get; set; }
        public string Kefil2 { get; set; }
        public decimal? Pul { get; set; }
        /// <summary>
        /// These names differ from GirisCekKartiViewModel's BankaIban and BankaHesap, so code
        /// copying between the two models must pair them by hand.
        /// </summary>
        public string BankaIBAN { get; internal set; }
        public string BankaHesapNo { get; internal set; }
        public int? BankaId { get; internal set; }
        public string Banka { get; internal set; }
    }
}
