/*
 * Machine row linked to its station by IsIstasyonId, with the station name copied alongside.
 */
namespace RenraLix.Models.Uretim
{
    public class MakineViewModel
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public int IsIstasyonId { get; set; }
        public string IstasyonAdi { get; set; }
        public string Bolumu { get; set; }
    }
}
