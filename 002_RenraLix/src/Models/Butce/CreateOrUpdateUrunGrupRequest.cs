/*
 * Carries a product group's create-or-update fields as an int Id and eight strings, among them
 * Kriter, Deger1, Deger2 and Cumle.
 */
namespace RenraLix.Models.Butce
{
    public class CreateOrUpdateUrunGrupRequest
    {
        public int Id { get; set; }
        public string GrupAdi { get; set; }
        public string Kriter { get; set; }
        public string GrupTur { get; set; }
        public string TanimlamaTur { get; set; }
        public string Deger1 { get; set; }
        public string Deger2 { get; set; }
        public string Cumle { get; set; }
        public string Aciklama { get; set; }
    }
}
