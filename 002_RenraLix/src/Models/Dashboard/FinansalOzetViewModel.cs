/*
 * Carries gross, operating and net profit, expenses and net sales for a financial summary. Each
 * figure except net sales is paired with a ratio field, and no value is calculated inside this
 * class.
 */
namespace RenraLix.Models.Dashboard
{
    public class FinansalOzetViewModel
    {
        public decimal BrutKar { get; set; }
        public decimal BrutKarOran { get; set; }
        public decimal FaaliyetKari { get; set; }
        public decimal FaaliyetKariOran { get; set; }
        public decimal NetKar { get; set; }
        public decimal NetKarOran { get; set; }
        public decimal Giderler { get; set; }
        public decimal GiderlerOran { get; set; }
        public decimal SatisNet { get; set; }
    }
}
