/*
 * Add-or-edit body for a staff member. DogumTarihi is required as a non-nullable DateTime, while
 * the start, insurance and leaving dates are nullable.
 */
using System;

namespace RenraLix.Models.Personel
{
    public class PostPersonelEkleVeyaDuzenleRequest
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string TckNo { get; set; }
        public DateTime DogumTarihi { get; set; }
        public DateTime? IseBaslangicTarihi { get; set; }
        public DateTime? SigortaBaslangicTarihi { get; set; }
        public decimal Maas { get; set; }
        public string CepTel { get; set; }
        public string Adres { get; set; }
        public bool IstenAyrildi { get; set; }
        public DateTime? AyrilmaTarihi { get; set; }
        /// <summary>
        /// Aktif and Cinsiyet have internal setters, so code outside this assembly can read them
        /// but cannot assign them.
        /// </summary>
        public bool Aktif { get; internal set; }
        public string Cinsiyet { get; internal set; }
    }
}
