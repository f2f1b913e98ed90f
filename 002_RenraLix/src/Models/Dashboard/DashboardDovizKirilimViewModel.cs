/*
 * Carries per-currency decimal amounts plus a combined total. The total is a plain settable value
 * that nothing here computes from the three amounts.
 */
namespace RenraLix.Models.Dashboard
{
    public class DashboardDovizKirilimViewModel
    {
        public decimal Try { get; set; }
        public decimal Usd { get; set; }
        public decimal Eur { get; set; }
        public decimal ToplamTryKarsiligi { get; set; }
    }
}
