/*
 * Names a source and a target material, a BarkodAktar flag and an optional-looking Barkodlar array
 * of strings.
 */
namespace RenraLix.Models.Malzeme;

public class PostReferansFiyatAktarRequest
{
    public int KaynakMalzemeId { get; set; }
    public int HedefMalzemeId { get; set; }
    public bool BarkodAktar { get; set; }
    public string[] Barkodlar { get; set; }
}
