/*
 * Create-or-update body for a material. It holds identity and classification texts, type and
 * active flag, sale and purchase VAT rates, three unit names with conversion values, and two price
 * sets.
 */
namespace RenraLix.Models.Malzeme;

public class PostCreateOrUpdateMalzemelerRequest
{
    /// <summary>
    /// Id is a long, wider than the int ids in the other material requests, so reusing it as an int
    /// needs an explicit narrowing cast.
    /// </summary>
    public long Id { get; set; }
    public string Kodu { get; set; }
    public string Adi { get; set; }
    public string KategoriKodu { get; set; }
    public string AltKategoriKodu { get; set; }
    public string GrupKodu { get; set; }
    public string Marka { get; set; }
    public int Turu { get; set; }
    public bool Aktif { get; set; }
    public decimal SatisKdvOran { get; set; }
    public decimal AlisKdvOran { get; set; }
    public string Brm1 { get; set; }
    public string Brm2 { get; set; }
    public string Brm3 { get; set; }
    /// <summary>
    /// The second and third units each have both a Carpan and a Bolen value, and this type does not
    /// relate the two.
    /// </summary>
    public decimal Brm2Carpan { get; set; }
    public decimal Brm3Carpan { get; set; }
    public decimal Brm2Bolen { get; set; }
    public decimal Brm3Bolen { get; set; }
    /// <summary>
    /// Fiyat1 to Fiyat5 and FiyatA1 to FiyatA5 form two parallel five-slot price sets.
    /// </summary>
    public decimal Fiyat1 { get; set; }
    public decimal Fiyat2 { get; set; }
    public decimal Fiyat3 { get; set; }
    public decimal Fiyat4 { get; set; }
    public decimal Fiyat5 { get; set; }
    public decimal FiyatA1 { get; set; }
    public decimal FiyatA2 { get; set; }
    public decimal FiyatA3 { get; set; }
    public decimal FiyatA4 { get; set; }
    public decimal FiyatA5 { get; set; }
    /// <summary>
    /// OzellikOpsiyonSetId is nullable, so a material can be saved with no option set.
    /// </summary>
    public int? OzellikOpsiyonSetId { get; set; }
}
