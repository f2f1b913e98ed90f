/*
 * Packages the static lookup data a client loads in one response. That data covers provinces and
 * their districts, payment types, exchange rates, light account and material lists, carrier staff
 * and firms, and two code tables. None of the list properties has an initialiser, so any category
 * the producer leaves unset arrives as null rather than as an empty list.
 */
using RenraLix.Models.Kasa;
using RenraLix.Models.Tahsilat;
using RenraLix.Utilities;
using System.Collections.Generic;

namespace RenraLix.Models.Erp
{
    public class ErpStatikDataViewModel
    {
        public List<string> Iller { get; set; }
        public List<IlIlceGrupViewModel> Ilceler { get; set; }
        public List<OdemeTipiViewModel> OdemeTipleri { get; set; }
        public List<DovizKuruViewModel> DovizKurlari { get; set; }
        public List<CariLite> Cariler { get; set; }
        public List<MalzemeLite> Malzemeler { get; set; }
        public List<ErpStatikTasiyiciPersonelDto> TasiyiciPersoneller { get; set; }
        public List<ErpStatikTasiyiciFirmaDto> TasiyiciFirmalar { get; set; }
        public List<ErpStatikKodDto> TevkifatKodlari { get; set; }
        public List<ErpStatikKodDto> KdvIstisnaKodlari { get; set; }
    }

    /// <summary>
    /// Pairs one province name with the names of its districts, which are kept as plain strings.
    /// </summary>
    public class IlIlceGrupViewModel
    {
        public string Il { get; set; }
        public List<string> Ilceler { get; set; }
    }

    /// <summary>
    /// Flat carrier staff record with id, first and last name, plate and identity number.
    /// </summary>
    public class ErpStatikTasiyiciPersonelDto
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string Soyadi { get; set; }
        public string Plaka { get; set; }
        public string TckNo { get; set; }
    }

    public class ErpStatikTasiyiciFirmaDto
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }

    /// <summary>
    /// Shared shape for both code tables. Pay is nullable, so a code with no share value can be
    /// told apart from one whose share is zero.
    /// </summary>
    public class ErpStatikKodDto
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public decimal? Pay { get; set; }
    }
}
