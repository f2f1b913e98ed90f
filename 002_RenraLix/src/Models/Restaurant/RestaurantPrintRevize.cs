/*
 * Identifies a detail line and table together with the increase amount ArtirilanMiktar.
 */
namespace RenraLix.Models.Restaurant
{
    public class RestaurantPrintRevize
    {
        public int DetayId { get; set; }
        public int MasaId { get; set; }
        public decimal ArtirilanMiktar { get; set; }
    }
}
