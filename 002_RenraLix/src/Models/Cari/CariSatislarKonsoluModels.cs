/*
 * Shapes the sales console for one CariId: two headline figures, a yearly comparison, material
 * rows, category shares, per-month category rows, and monthly document and sales series. Every
 * nested object and list is created on construction, so a console built with no data renders empty
 * sections instead of failing on null. All figures are plain stored values, and none is computed
 * inside these types.
 */
using System.Collections.Generic;
using RenraLix.Models.Common;

namespace RenraLix.Models.Cari
{
    public class CariSatislarKonsoluViewModel
    {
        public int CariId { get; set; }
        public string CariKodu { get; set; }
        public string CariAdi { get; set; }
        /// <summary>
        /// GostergeNet and GostergeGenel have no link to the lists below, and nothing recomputes
        /// them from those rows.
        /// </summary>
        public decimal GostergeNet { get; set; }
        public decimal GostergeGenel { get; set; }

        public CariSatislarYillikViewModel YillikSatislar { get; set; } = new CariSatislarYillikViewModel();
        /// <summary>
        /// MalzemeKartlari and SatisTablosu share one row type, so the same material rows can feed
        /// both the cards and the table.
        /// </summary>
        public List<CariSatislarMalzemeViewModel> MalzemeKartlari { get; set; } = new List<CariSatislarMalzemeViewModel>();
        public List<CariSatislarMalzemeViewModel> SatisTablosu { get; set; } = new List<CariSatislarMalzemeViewModel>();
        public List<CariSatislarKategoriViewModel> KategoriSatislari { get; set; } = new List<CariSatislarKategoriViewModel>();
        public List<CariSatislarAylikBelgeViewModel> AylikBelgeTurleri { get; set; } = new List<CariSatislarAylikBelgeViewModel>();
        public List<CariSatislarKategoriAylikViewModel> KategoriAylikSatislar { get; set; } = new List<CariSatislarKategoriAylikViewModel>();
        public List<CariSatislarAyViewModel> AylikSatislar { get; set; } = new List<CariSatislarAyViewModel>();
    }

    public class CariSatislarYillikViewModel
    {
        public int Yil { get; set; }
        public decimal Net { get; set; }
        public decimal OncekiYilNet { get; set; }
        /// <summary>
        /// DegisimTutar and DegisimYuzde are stored rather than derived from Net and OncekiYilNet,
        /// so they match those two only if they are set together. When OncekiYilNet is zero, the
        /// percentage is whatever the filler chose.
        /// </summary>
        public decimal DegisimTutar { get; set; }
        public decimal DegisimYuzde { get; set; }
    }

    public class CariSatislarMalzemeViewModel
    {
        public int MalzemeId { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        /// <summary>
        /// The three amounts per material are separate inputs, and the model derives none of them
        /// from the others.
        /// </summary>
        public decimal KdvDahil { get; set; }
        public decimal KdvHaricBrut { get; set; }
        public decimal KdvHaric { get; set; }
    }

    public class CariSatislarKategoriViewModel
    {
        public string Kod { get; set; }
        public string Ad { get; set; }
        public decimal Net { get; set; }
        public decimal Genel { get; set; }
        /// <summary>
        /// Yuzde is stored as given, and nothing here fixes whether it is a 0–100 value or a
        /// fraction.
        /// </summary>
        public decimal Yuzde { get; set; }
    }

    public class CariSatislarKategoriAylikViewModel
    {
        public string Kod { get; set; }
        public string Ad { get; set; }
        public decimal YillikNet { get; set; }
        public decimal YillikGenel { get; set; }
        public List<CariSatislarAyViewModel> Aylar { get; set; } = new List<CariSatislarAyViewModel>();
    }

    /// <summary>One month of the customer's sales in the console.</summary>
    public class CariSatislarAyViewModel
    {
    }

    /// <summary>One month of the customer's documents of one type in the console.</summary>
    public class CariSatislarAylikBelgeViewModel
    {
    }
}
