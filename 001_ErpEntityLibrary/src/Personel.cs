/*
 * One keyed person row that carries a company code, insert and update audit fields, identity and
 * contact strings, employment dates and flags, and a non-nullable decimal Maasi.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Personel
    {
        [Key]
        public int PersonelId { get; set; }
        public string SirketKodu { get; set; }
        /// <summary>
        /// EklemeZamani and DuzeltmeZamani are non-nullable, so an unassigned value reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime EklemeZamani { get; set; }
        public string EkleyenKullaniciAdiSoyadi { get; set; }
        public int EkleyenKullaniciId { get; set; }
        public DateTime DuzeltmeZamani { get; set; }
        public string DuzeltenKullaniciAdiSoyadi { get; set; }
        public int DuzeltenKullaniciId { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Adres { get; set; }
        public decimal Maasi { get; set; }
        public string TckNo { get; set; }
        public string CepTelNo { get; set; }
        public DateTime? AyrilmaTarihi { get; set; }
        /// <summary>
        /// Aktif and IstenAyrildi are separate nullable flags, so an if test needs == true, and
        /// null == true is false.
        /// </summary>
        public bool? Aktif { get; set; }
        public string Cinsiyet { get; set; }
        public DateTime DogumTarihi { get; set; }
        public DateTime? IseBaslangicTarihi { get; set; }
        public DateTime? SigortaBaslangicTarihi { get; set; }
        public string Soyad { get; set; }
        public string DepartmanKodu { get; set; }
        public string EmailAdres { get; set; }
        public bool? IstenAyrildi { get; set; }
        public string IsTanimi { get; set; }
    }
}
