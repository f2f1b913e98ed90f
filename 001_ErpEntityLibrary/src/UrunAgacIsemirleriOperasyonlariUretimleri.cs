/*
 * Holds one row keyed by Id with many int id fields. UrunAgacIsemirleriOperasyonId,
 * MakineTezgahId, OperasyonId, PersonelId, KullaniciId and OlusanFireFisId are required; the
 * others are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class UrunAgacIsemirleriOperasyonlariUretimleri
    {
        [Key]
        public int Id { get; set; }
        public int UrunAgacIsemirleriOperasyonId { get; set; }
        public int? UrunAgaciIsEmriId { get; set; }
        public string SirketKodu { get; set; }
        public int? TSSeriNoId { get; set; }
        public decimal? TamamlananMiktar { get; set; }
        /// <summary>
        /// Tarih is a required DateTime, so an unset value reads as DateTime.MinValue.
        /// HazirlikSuresiDk and GercekSureDk read 0 when unset, while TamamlananMiktar and
        /// FireMiktari may be null.
        /// </summary>
        public DateTime Tarih { get; set; }
        public decimal HazirlikSuresiDk { get; set; }
        public string Aciklama { get; set; }
        public string Fason { get; set; }
        public decimal GercekSureDk { get; set; }
        public int MakineTezgahId { get; set; }
        public int OperasyonId { get; set; }
        public int PersonelId { get; set; }
        public int? UrunAgaciId { get; set; }
        public int KullaniciId { get; set; }
        public decimal? FireMiktari { get; set; }
        public string FireNedeni { get; set; }
        public int? OlusanSarfFisiId { get; set; }
        public int OlusanFireFisId { get; set; }
        public int? OlusanUretimdenGirisFisId { get; set; }
    }
}
