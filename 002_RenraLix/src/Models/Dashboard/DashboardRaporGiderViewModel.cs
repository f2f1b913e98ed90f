/*
 * Holds net, tax and gross decimal totals. Their setters are internal, so only code in this
 * assembly can fill them.
 */
namespace RenraLix.Models.Dashboard
{
    public class DashboardRaporGiderViewModel
    {
        public decimal Net { get; internal set; }
        public decimal Kdv { get; internal set; }
        public decimal Genel { get; internal set; }
    }
}
