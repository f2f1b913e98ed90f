/*
 * Flat row joining an option detail with its OzellikSet title and its set group name. The nullable
 * fields let a detail lack a default flag, extra prices or their currency codes.
 */
namespace RenraLix.Models.Malzeme;

public class MalzemeOpsiyonViewModel
{
    public int DetayId { get; set; }
    public string Ozellik { get; set; }
    public bool? Varsayilan { get; set; }
    public decimal? ExtraFiyat { get; set; }
    public int? ExtraFiyatDovizTuru { get; set; }
    public decimal? ExtraFiyatAlim { get; set; }
    public int? ExtraFiyatAlimDovizTuru { get; set; }
    public int OzellikSetId { get; set; }
    public string OzellikBaslik { get; set; }
    public int SetGrupId { get; set; }
    public string GrupAdi { get; set; }
}
