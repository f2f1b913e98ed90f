/*
 * Save body for a delivery customer with name, address, phone and tax or identity text.
 */
namespace RenraLix.Models.Restaurant
{
    public class RestaurantPaketMusteriKaydet
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string Adres { get; set; }
        public string Tel { get; set; }
        public string VergiTcno { get; set; }
        /// <summary>
        /// OnlineMusteri defaults to false unless the caller sets it.
        /// </summary>
        public bool OnlineMusteri { get; set; } = false;
    }
}
