/*
 * Describes a dashboard asset card by code and title, together with its per-currency totals.
 */
namespace RenraLix.Models.Dashboard
{
    public class DashboardVarlikKartiViewModel
    {
        public string Kod { get; set; }
        public string Baslik { get; set; }
        /// <summary>
        /// Starts as an empty totals object, so readers see zeros rather than null unless a caller
        /// assigns null.
        /// </summary>
        public DashboardDovizToplamlari Tutarlar { get; set; } = new DashboardDovizToplamlari();
    }
}
