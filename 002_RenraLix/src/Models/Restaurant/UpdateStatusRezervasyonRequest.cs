/*
 * Applies IslemTipi, an int code, to one reservation, with an optional note, table and adisyon.
 */
namespace RenraLix.Models.Restaurant
{
    public class UpdateStatusRezervasyonRequest
    {
        public int RezervasyonId { get; set; }
        public int IslemTipi { get; set; }
        public string? Aciklama { get; set; }
        public int? MasaId { get; set; }
        public int? AdisyonId { get; set; }
    }
}
