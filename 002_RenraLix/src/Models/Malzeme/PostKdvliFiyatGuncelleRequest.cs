/*
 * Carries a material Id, a YeniFiyat decimal and an Aciklama note for a price update.
 */
namespace RenraLix.Models.Malzeme;

public class PostKdvliFiyatGuncelleRequest
{
    public int Id { get; set; }
    public decimal YeniFiyat { get; set; }
    public string Aciklama { get; set; }
}
