/*
 * Entity keyed by ID for a CariHareketFisleri record. It has plain int CariId and PlasiyerId, a
 * nullable Tutar, and a nullable MuhasebeFisId and Muhasebelesti.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CariHareketFisleri
    {
        [Key]
        public int ID { get; set; }
        public string No { get; set; }
        public string Aciklama { get; set; }
        public string BelgeNo { get; set; }
        public string BolumKodu { get; set; }
        public int PlasiyerId { get; set; }
        public decimal? Tutar { get; set; }
        public int Durumu { get; set; }
        public string Ozelkod { get; set; }
        public string SirketKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public short? Turu { get; set; }
        public bool GizliBelge { get; set; }
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        /// <summary>
        /// CariId is a plain int here but int? on CariHareketleri, so 0 stands for unset here, and
        /// a null from there needs a default when copied.
        /// </summary>
        public int CariId { get; set; }
        public int? MuhasebeFisId { get; set; }
        public bool? Muhasebelesti { get; set; }
    }
}
