/*
 * Defines an aging analysis request for one cari and the result it yields. The result holds a
 * cari's identity, its totals, and a list of named amount columns.
 */
namespace RenraLix.Models.Cari
{
    public class CariYaslandirmaAnaliziRequest
    {
        public int CariId { get; set; }

        public int RaporTipi { get; set; }

        /// <summary>
        /// FifoKapat starts as true, so a request that omits it gets true instead of false.
        /// </summary>
        public bool FifoKapat { get; set; } = true;
    }

    public class CariYaslandirmaViewModel
    {
        public int CariId { get; set; }

        public string CariKodu { get; set; }

        public string CariAdi { get; set; }

        public string PlasiyerAdi { get; set; }

        public int RaporTipi { get; set; }

        public decimal Bakiye { get; set; }

        public decimal IleriTarihli { get; set; }

        public decimal Toplam { get; set; }

        /// <summary>
        /// Kolonlar starts as an empty list, so code can add columns without a null check. Each
        /// column is a Key, a Baslik and a Tutar.
        /// </summary>
        public System.Collections.Generic.List<CariYaslandirmaKolonViewModel> Kolonlar { get; set; } =
            new System.Collections.Generic.List<CariYaslandirmaKolonViewModel>();
    }

    public class CariYaslandirmaKolonViewModel
    {
        public string Key { get; set; }

        public string Baslik { get; set; }

        public decimal Tutar { get; set; }
    }
}
