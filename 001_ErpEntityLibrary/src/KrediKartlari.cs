/*
 * Credit card definition keyed by Id, with name, last four digits, limit, expiry and billing-day
 * settings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KrediKartlari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public int? BankaHesapId { get; set; }
        public string CariKodu { get; set; }
        /// <summary>
        /// HesapKesimGunu and OdemeHesapKesimGunSayisi are plain ints that default to 0, and no
        /// range is enforced on them here.
        /// </summary>
        public int HesapKesimGunu { get; set; }
        public string KartAdi { get; set; }
        public string KartSon4No { get; set; }
        public decimal Limit { get; set; }
        public int OdemeHesapKesimGunSayisi { get; set; }
        public DateTime? SktTarihi { get; set; }
    }
}
