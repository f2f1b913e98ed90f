/*
 * A keyed row of contact strings, a nullable Aktif flag, three times, a nullable count and a
 * GenelNot.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantRezervasyonMusterileri
    {
        [Key]
        public int Id { get; set; }
        public string Telefon { get; set; }
        public string Adi { get; set; }
        public string Soyadi { get; set; }
        public string WhatsappId { get; set; }
        public bool? Aktif { get; set; }
        public DateTime OlusturmaZamani { get; set; }
        public DateTime? SonRezervasyonZamani { get; set; }
        /// <summary>
        /// ToplamRezervasyonSayisi is a stored int? that nothing here counts, and applying ++ to a
        /// null value leaves it null.
        /// </summary>
        public int? ToplamRezervasyonSayisi { get; set; }
        public DateTime GuncellemeZamani { get; set; }
        public string GenelNot { get; set; }
        public string MobilKullaniciId { get; set; }
    }
}
