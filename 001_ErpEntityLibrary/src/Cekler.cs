/*
 * Holds one record as public auto-properties with no logic, keyed by Id through the
 * DataAnnotations [Key] attribute that frameworks such as Entity Framework read. Because the class
 * is partial, other declarations compiled with it can add members.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Cekler
    {
        [Key]
        public int Id { get; set; }
        public short? Durumu { get; set; }
        public string SirketKodu { get; set; }
        public decimal? Tutar { get; set; }
        public int? BankaId { get; set; }
        public string Banka { get; set; }
        public string BankaHesapNo { get; set; }
        public string BankaIBAN { get; set; }
        public string OdemeYeri { get; set; }
        /// <summary>
        /// VerilenCariId is non-nullable, so an unset value reads 0 and cannot be told apart from
        /// an explicit 0. VerenCariId is int? and can be null.
        /// </summary>
        public int VerilenCariId { get; set; }
        public bool Ciro { get; set; }
        public bool? GizliBelge { get; set; }
        public int? ProjeId { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        /// <summary>
        /// DuzeltmeZamani is non-nullable, so when never assigned it holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime DuzeltmeZamani { get; set; }
        public string Aciklama { get; set; }
        public string BorcluAdi { get; set; }
        public string BorcluVergiNoTckNo { get; set; }
        /// <summary>
        /// DovizTuru, DovizTutari and DovizKuru are each nullable on their own, so code reading
        /// them must allow any one of them to be missing.
        /// </summary>
        public int? DovizTuru { get; set; }
        public decimal? DovizTutari { get; set; }
        public decimal? DovizKuru { get; set; }
        public short? Tur { get; set; }
        public int? VerenCariId { get; set; }
        public string No { get; set; }
        public string SeriNo { get; set; }
        public DateTime? Vade { get; set; }
        public string Ozelkod { get; set; }
        public int? TahsileCikilanBankaHesapId { get; set; }
        public int ZimmetPlasiyerId { get; set; }
        public string ZimmetAciklamasi { get; set; }
        public int BordroId { get; set; }
    }
}
