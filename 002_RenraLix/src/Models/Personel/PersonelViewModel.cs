/*
 * Read shape for one staff member. It holds the id and code, separate and combined names, the
 * department id, code and name, active and left flags, and identity, contact, job and gender
 * texts.
 */
namespace RenraLix.Models.Personel
{
    public class PersonelViewModel
    {
        public int PersonelId { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Soyad { get; set; }
        public string AdiSoyadi { get; set; }
        public string DepartmanKodu { get; set; }
        public int DepartmanId { get; set; }
        public string DepartmanAdi { get; set; }
        public bool Aktif { get; set; }
        public string TckNo { get; set; }
        public string EmailAdres { get; set; }
        public string Adres { get; set; }
        public bool IstenAyrildi { get; set; }
        public string IsTanimi { get; set; }
        public string Cinsiyet { get; set; }
    }
}
