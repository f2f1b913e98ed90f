/*
 * Declares CariInceleViewModel, which groups five parts (Musteri, Risk, AylikCiro, HesapDurumu,
 * Ozet) into one object, along with two of those part types.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Principal;
using System.Web.Http;
using RenraLix.Models.Common;
using RenraLix.Models.Dashboard;
using RenraLix.Models.Invoice;

namespace RenraLix.Models.Cari
{
    public class CariInceleViewModel
    {
        public CariInceleMusteriBilgi Musteri { get; set; }
        public CariInceleRiskBilgi Risk { get; set; }
        public CariInceleCiroGrafik AylikCiro { get; set; }
        public CariInceleHesapDurumu HesapDurumu { get; set; }
        public CariInceleOzetBilgi Ozet { get; set; }
    }

    public class CariInceleHesapDurumu
    {
        /// <summary>
        /// Unlike the report models, neither these lists nor the parts above are created on
        /// construction, so each stays null until assigned and readers must check for null.
        /// </summary>
        public List<CariInceleKapanmamisBorc> KapanmamisBorclarVade { get; set; }
        public List<CariInceleKapanmamisBorc> KapanmamisBorclarIslemTarihi { get; set; }
        public List<CariInceleExtreSatir> Extre { get; set; }
    }

    public class CariInceleMusteriBilgi
    {
        public int CariId { get; set; }
        public string Kodu { get; set; }
        public string Unvan { get; set; }
    }
}
