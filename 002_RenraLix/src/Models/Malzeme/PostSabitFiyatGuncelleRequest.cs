/*
 * Targets one price slot of material MalzemeId, chosen by FiyatSira, with the YeniFiyat value.
 */
namespace RenraLix.Models.Malzeme;

public class PostSabitFiyatGuncelleRequest
{
    public int MalzemeId { get; set; }
    public int FiyatSira { get; set; }
    public decimal YeniFiyat { get; set; }
}
