/*
 * Represents one month's stock turnover entry, keyed by year and month number. It carries a
 * display name, the turnover rate, the stock value and net sales.
 */
namespace RenraLix.Models.Dashboard
{
    public class StokDevirAylikViewModel
    {
        public int Yil { get; set; }
        public int Ay { get; set; }
        public string AyAdi { get; set; }
        public decimal DevirHizi { get; set; }
        public decimal StokDegeri { get; set; }
        public decimal SatisNet { get; set; }
    }
}
