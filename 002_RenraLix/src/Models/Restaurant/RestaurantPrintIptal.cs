/*
 * Identifies a detail line and table, a decrease amount and an optional note marked nullable.
 */
namespace RenraLix.Models.Restaurant
{
    public class RestaurantPrintIptal
    {
        public int DetayId { get; set; }
        public int MasaId { get; set; }
        public decimal AzaltilanMiktar { get; set; }
        public string? Aciklama { get; set; }
    }
}
