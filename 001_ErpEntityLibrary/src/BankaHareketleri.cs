/*
 * Entity for one BankaHareketleri record keyed by ID. BankaFisId, HareketModul and HareketBelgeId
 * are non-nullable. The amounts Tutar, DovizTutar, Borc, Alacak and Komisyon are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BankaHareketleri
    {
        [Key]
        public int ID { get; set; }
        public int? BankaId { get; set; }
        public int BankaFisId { get; set; }
        public string SirketKodu { get; set; }
        public short? Turu { get; set; }
        /// <summary>
        /// HareketModul and HareketBelgeId are plain short and int here, but CariHareketleri
        /// declares the same names as short? and int?. Copying a value from there needs a null
        /// check or GetValueOrDefault.
        /// </summary>
        public short HareketModul { get; set; }
        public int HareketBelgeId { get; set; }
        public string No { get; set; }
        public string BolumKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public int? CariId { get; set; }
        public short? DovizTuru { get; set; }
        public decimal? Tutar { get; set; }
        public decimal? DovizTutar { get; set; }
        public decimal? DovizKuru { get; set; }
        public decimal? Borc { get; set; }
        public decimal? Alacak { get; set; }
        public string Aciklama { get; set; }
        public DateTime KayitTarihi { get; set; }
        public int KrediKartiId { get; set; }
        public string CariHesapNo { get; set; }
        public string CariIban { get; set; }
        public bool GizliBelge { get; set; }
        /// <summary>
        /// GirisCikisKodu is a decimal here, int? in BelgeDetaylari and BelgeDetaySeriler, and
        /// short? in CariHareketleri. Assigning this value to any of them needs an explicit cast.
        /// </summary>
        public decimal GirisCikisKodu { get; set; }
        public int KasaId { get; set; }
        public decimal? Komisyon { get; set; }
        public int PlasiyerId { get; set; }
        public int? ProjeId { get; set; }
        public int VisaPosId { get; set; }
        public bool? VisaPosCozuldu { get; set; }
        public DateTime? BlokeCozulmeZamani { get; set; }
        public int? MuhasebeFisId { get; set; }
        public int? DbsKayitId { get; set; }
    }
}
