/*
 * Cash box record with name, codes, company and permission codes, an optional currency type and
 * active flag, and a non-nullable balance that reads 0 when unset.
 */
namespace RenraLix.Models.Kasa
{
    public class KasaViewModel
    {
        public string Adi { get; set; }
        public bool? Aktif { get; set; }
        public int? DovizTuru { get; set; }
        public int ID { get; set; }
        public string KasaKodu { get; set; }
        public string OzelKodu { get; set; }
        public string DovizturuSozel { get; set; }
        public string SirketKodu { get; set; }
        public string YetkiKodu { get; set; }
        public decimal Bakiye { get; set; }
    }
}
