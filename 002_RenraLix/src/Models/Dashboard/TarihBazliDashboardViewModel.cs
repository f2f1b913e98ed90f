/*
 * Holds dashboard data for one period. Donem and DonemAdi name the period, and Baslangic and Bitis
 * bound it. It then carries sales and purchase totals, category and document-type breakdowns with
 * currency splits, monthly series and KDV figures. Every list and nested object is created on
 * construction, so a view can read any member of a fresh instance without null checks.
 */
using System;
using System.Collections.Generic;
using RenraLix.Models.Invoice;

namespace RenraLix.Models.Dashboard
{
    public class TarihBazliDashboardViewModel
    {
        public int Donem { get; set; }
        public string DonemAdi { get; set; }
        /// <summary>
        /// Baslangic and Bitis are independent, and nothing here checks that Bitis is not before
        /// Baslangic.
        /// </summary>
        public DateTime Baslangic { get; set; }
        public DateTime Bitis { get; set; }
        public decimal SatisToplam { get; set; }
        public decimal AlisToplam { get; set; }
        public decimal MalzemeSatis { get; set; }
        public decimal HizmetSatis { get; set; }
        public decimal MalzemeAlis { get; set; }
        public decimal HizmetAlis { get; set; }
        public List<DashboardRaporViewModel> KategoriBazliSatis { get; set; } = new List<DashboardRaporViewModel>();
        public List<DashboardRaporViewModel> KategoriBazliAlis { get; set; } = new List<DashboardRaporViewModel>();
        public FinansalOzetViewModel FinansalOzet { get; set; } = new FinansalOzetViewModel();
        /// <summary>
        /// KdvDurumu and KdvDurumData are separate objects of different types that are filled
        /// independently, so one can be populated while the other stays at its empty defaults.
        /// </summary>
        public KdvDurumuViewModel KdvDurumu { get; set; } = new KdvDurumuViewModel();
        public KdvDurumDataViewModel KdvDurumData { get; set; } = new KdvDurumDataViewModel();
        public List<BelgeTuruToplamViewModel> SatisBelgeTuruneGoreToplamlar { get; set; } = new List<BelgeTuruToplamViewModel>();
        public List<BelgeTuruToplamViewModel> AlisBelgeTuruneGoreToplamlar { get; set; } = new List<BelgeTuruToplamViewModel>();
        public DashboardDovizKirilimViewModel SatisBelgeTuruneGoreToplamlarDovizKirilimlari { get; set; } = new DashboardDovizKirilimViewModel();
        public DashboardDovizKirilimViewModel AlisBelgeTuruneGoreToplamlarDovizKirilimlari { get; set; } = new DashboardDovizKirilimViewModel();
        public List<AylikNetToplamDto> AylikSatisAlis { get; set; } = new List<AylikNetToplamDto>();
        public List<AylikHizmetToplamDto> GelirGider { get; set; } = new List<AylikHizmetToplamDto>();
        public List<FaturaAyOzetiDto> EFaturaOzeti { get; set; } = new List<FaturaAyOzetiDto>();
    }

    /// <summary>
    /// Holds one row per document type. Net, Kdv and Genel are stored separately, so nothing here
    /// forces Genel to equal Net plus Kdv. Tutarlar starts as an empty
    /// DashboardDovizKirilimViewModel rather than null.
    /// </summary>
    public class BelgeTuruToplamViewModel
    {
        public int BelgeTuru { get; set; }
        public string BelgeTuruAdi { get; set; }
        public string BelgeTuruText { get; set; }
        public decimal Net { get; set; }
        public decimal Kdv { get; set; }
        public decimal Genel { get; set; }
        public int BelgeSayisi { get; set; }
        public DashboardDovizKirilimViewModel Tutarlar { get; set; } = new DashboardDovizKirilimViewModel();
    }
}
