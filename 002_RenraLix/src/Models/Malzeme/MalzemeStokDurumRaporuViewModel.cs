/*
 * One row of a stock status report, keyed by Id. It holds material and category identity, a stock
 * quantity with cost and VAT amounts, reserved and consignment figures, the quantity in second and
 * third units, defined sale and purchase prices, weights, five OzelKod texts and the Ambar name.
 */
namespace RenraLix.Models.Malzeme;

public class MalzemeStokDurumRaporuViewModel
{
    public int Id { get; set; }
    public string MalzemeKodu { get; set; }
    public string MalzemeAdi { get; set; }
    public string KategoriKodu { get; set; }
    public string Kategori { get; set; }
    /// <summary>
    /// Every amount is a stored decimal, and this type computes none of them. Any relation between
    /// StokMiktari, RezervedenSonraMiktar or EmanetdenSonraMiktar comes from whoever fills the row.
    /// </summary>
    public decimal StokMiktari { get; set; }
    public string Birim { get; set; }
    public decimal StokBirimMaliyeti { get; set; }
    public decimal StokToplamMaliyetNet { get; set; }
    public decimal RezerveEdilmis { get; set; }
    public decimal RezervedenSonraMiktar { get; set; }
    public decimal EmanetMiktari { get; set; }
    public string Barkod { get; set; }
    public string Turu { get; set; }
    public decimal KdvOrani { get; set; }
    /// <summary>
    /// The second and third unit quantities each come with their unit name, so a row can be shown
    /// in up to three units.
    /// </summary>
    public decimal StokMiktari2nciBirim { get; set; }
    public string IkinciBirim { get; set; }
    public decimal StokMiktari3uncuBirim { get; set; }
    public string UcuncuBirim { get; set; }
    public decimal TanimliSatisFiyati { get; set; }
    public decimal TanimliAlisFiyati { get; set; }
    public decimal StokKdvTutari { get; set; }
    public decimal StokKdvDahilTutari { get; set; }
    public decimal EmanetdenSonraMiktar { get; set; }
    public decimal EmanetDusulmusStokTutari { get; set; }
    public decimal StokNetKg { get; set; }
    public decimal StokBrutKg { get; set; }
    public string OzelKod1 { get; set; }
    public string OzelKod2 { get; set; }
    public string OzelKod3 { get; set; }
    public string OzelKod4 { get; set; }
    public string OzelKod5 { get; set; }
    public string Ambar { get; set; }
}
