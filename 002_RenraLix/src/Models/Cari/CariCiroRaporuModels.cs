/*
 * Holds the turnover report for one CariId. It has six decimal totals and lists broken down by
 * category, by month within category and by document type, with the same total and list members as
 * TarihBazliDashboardViewModel. Every list starts empty, so a report built without data serializes
 * as empty arrays rather than null.
 */
using System.Collections.Generic;
using RenraLix.Models.Dashboard;

namespace RenraLix.Models.Cari
{
    public class CariCiroRaporuViewModel
    {
        public int CariId { get; set; }
        public string CariKodu { get; set; }
        public string CariAdi { get; set; }

        public decimal SatisToplam { get; set; }
        public decimal AlisToplam { get; set; }
        public decimal MalzemeSatis { get; set; }
        public decimal HizmetSatis { get; set; }
        public decimal MalzemeAlis { get; set; }
        public decimal HizmetAlis { get; set; }

        public List<DashboardRaporViewModel> KategoriBazliSatis { get; set; } = new List<DashboardRaporViewModel>();
        public List<DashboardRaporViewModel> KategoriBazliAlis { get; set; } = new List<DashboardRaporViewModel>();
        /// <summary>
        /// Each entry pairs one category row with its monthly nets. Nothing here forces Aylar to
        /// hold twelve months or their Net values to add up to Satir.NetToplam.
        /// </summary>
        public List<CariCiroKategoriAylikViewModel> KategoriAylikToplamlar { get; set; } = new List<CariCiroKategoriAylikViewModel>();
        public List<BelgeTuruToplamViewModel> SatisBelgeTuruneGoreToplamlar { get; set; } = new List<BelgeTuruToplamViewModel>();
        public List<BelgeTuruToplamViewModel> AlisBelgeTuruneGoreToplamlar { get; set; } = new List<BelgeTuruToplamViewModel>();
    }

    public class CariCiroKategoriAylikViewModel
    {
        public CariCiroKategoriAylikSatirViewModel Satir { get; set; } = new CariCiroKategoriAylikSatirViewModel();
        public List<CariCiroAyNetViewModel> Aylar { get; set; } = new List<CariCiroAyNetViewModel>();
    }

    public class CariCiroKategoriAylikSatirViewModel
    {
        public string Kod { get; set; }
        public string Ad { get; set; }
        public decimal NetToplam { get; set; }
    }

    public class CariCiroAyNetViewModel
    {
        /// <summary>
        /// Ay and AyKodu are set independently, and no code here keeps them in step.
        /// </summary>
        public int Ay { get; set; }
        public string AyKodu { get; set; }
        public decimal Net { get; set; }
    }
}
