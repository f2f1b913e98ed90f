/*
 * Bundles the current-account summary, the stock turnover block and the asset card list into one
 * dashboard payload. Each member is created up front, so none starts out null.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Dashboard
{
    public class StatikDashboardViewModel
    {
        public CariDurumOzetiViewModel CariDurumOzeti { get; set; } = new CariDurumOzetiViewModel();
        public StokDevirHiziViewModel StokDevirHizi { get; set; } = new StokDevirHiziViewModel();
        /// <summary>
        /// Target-typed new() gives an empty list, and callers add the cards to it.
        /// </summary>
        public List<DashboardVarlikKartiViewModel> VarlikKartlari { get; set; } = new();
    }
}
