/*
 * Groups three per-currency decimal totals and is nested inside the asset card model.
 */
namespace RenraLix.Models.Dashboard
{
    public class DashboardDovizToplamlari
    {
        public decimal Try { get; set; }
        public decimal Usd { get; set; }
        public decimal Eur { get; set; }
    }
}
