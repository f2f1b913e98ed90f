/*
 * Holds three decimal current-account balance figures for a dashboard summary. The net figure is
 * stored as given and is not worked out from the other two.
 */
namespace RenraLix.Models.Dashboard
{
    public class CariDurumOzetiViewModel
    {
        public decimal CariBorcBakiyesi { get; set; }
        public decimal CariAlacakBakiyesi { get; set; }
        public decimal CariDengeNet { get; set; }
    }
}
