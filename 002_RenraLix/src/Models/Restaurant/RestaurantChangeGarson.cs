/*
 * Pairs an AdisyonId with the KullaniciId to assign to it.
 */
namespace RenraLix.Models.Restaurant
{
    public class RestaurantChangeGarson
    {
        public int AdisyonId { get; set; }
        public int KullaniciId { get; set; }
    }
}
