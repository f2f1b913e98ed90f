/*
 * Pairs a source and a target material id with an array of barcode strings.
 */
namespace RenraLix.Models.Malzeme;

public class PostBarkodAktarRequest
{
    public int KaynakMalzemeId { get; set; }
    public int HedefMalzemeId { get; set; }
    public string[] Barkodlar { get; set; }
}
