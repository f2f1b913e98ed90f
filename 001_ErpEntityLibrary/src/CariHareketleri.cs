/*
 * Entity keyed by ID for one CariHareketleri record. It carries HareketModul and HareketBelgeId
 * with Borc, Alacak, Tutar, AcikTutar and Doviz amounts, and most members are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CariHareketleri
    {
        [Key]
        public int ID { get; set; }
        public int? HareketBelgeId { get; set; }
        public short? HareketModul { get; set; }
        /// <summary>
        /// Per the CariHareketTuru enum's comment, Turu takes KasaTahsilat 1, KasaOdeme 10, or for
        /// an invoice Satis 20 plus its type, so a type of 3 is stored as 23. The enum is
        /// int-based, so assigning it here needs a (short) cast.
        /// </summary>
        public short? Turu { get; set; }
        public string SirketKodu { get; set; }
        public string BolumKodu { get; set; }
        public DateTime? Tarih { get; set; }
        public string No { get; set; }
        public string BelgeNo { get; set; }
        public int? CariId { get; set; }
        public short? GirisCikisKodu { get; set; }
        public decimal? Borc { get; set; }
        public decimal? Alacak { get; set; }
        public string Aciklama { get; set; }
        public decimal? Tutar { get; set; }
        public decimal? DovizKuru { get; set; }
        public short? DovizTuru { get; set; }
        public decimal? DovizTutar { get; set; }
        public DateTime? KayitTarihi { get; set; }
        public DateTime? Vade { get; set; }
        /// <summary>
        /// AcikTutar is nullable, and the class does not keep it in step with Tutar, Borc or
        /// Alacak.
        /// </summary>
        public decimal? AcikTutar { get; set; }
        public bool? GizliBelge { get; set; }
        public int? ProjeId { get; set; }
        public int? PlasiyerId { get; set; }
        public string BelgeOzelKodu { get; set; }
        public int? AmbarId { get; set; }
        public decimal YuvarlamaTutari { get; set; }
        public bool OdemePlanlandi { get; set; }
        public string KaydedenKullanici { get; set; }
        public int PosId { get; set; }
        public int SozlesmeId { get; set; }
    }
}
