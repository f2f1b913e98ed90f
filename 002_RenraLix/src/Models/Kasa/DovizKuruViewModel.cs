/*
 * Plain data holder pairing a short DovizTuru code and two text fields with the SatisKuru and
 * AlisKuru decimals.
 */
namespace RenraLix.Models.Kasa
{
    public class DovizKuruViewModel
    {
        public short DovizTuru { get; set; }
        public string Aciklama { get; set; }
        public string MerkezBankasıKodu { get; set; }
        public decimal SatisKuru { get; set; }
        public decimal AlisKuru { get; set; }
    }
}
