/*
 * Query options for listing materials. Every property has an initializer, so an instance built
 * without values asks for Page 1 with Size 99999, empty Search, active items only, ordered by kod
 * in Artan order, FiyatTuru 1, no images, with service cards included.
 */
namespace RenraLix.Models.Malzeme
{
    public class GetAllMalzemelerRequest
    {
        public int Page { get; set; } = 1;

        public int Size { get; set; } = 99999;

        public string Search { get; set; } = "";

        /// <summary>
        /// Aktif is nullable, so null is a third value distinct from true and false.
        /// </summary>
        public bool? Aktif { get; set; } = true;

        public string SiralamaAlani { get; set; } = "kod";

        public string SiralamaTipi { get; set; } = "Artan";


        public short FiyatTuru { get; set; } = 1;
        public bool ResimGoster { get; set; } = false;
        public bool RestaurantUrun { get; set; } = false;
        public string GrupKodu { get; set; } = "";
        public string KategoriKodu { get; set; } = "";
        public bool HizmetKartlariniDahilEt { get; set; } = true;

    }
}
