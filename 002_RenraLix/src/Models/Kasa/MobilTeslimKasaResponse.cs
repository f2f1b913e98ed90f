/*
 * Models for mobile cash handover: a market record, a sales representative record, and two
 * responses. Each response pairs a representative with cash box lists and exchange rates.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Kasa
{
    public class MobilMarketViewModel
    {
        public int CariId { get; set; }
        public string CariKodu { get; set; }
        public string CariAdi { get; set; }
        public string AmbarKodu { get; set; }
        public string AmbarAdi { get; set; }
    }

    public class MobilTeslimKasaResponse
    {
        /// <summary>
        /// Has no initialiser and may be null, while every list in both responses starts empty.
        /// </summary>
        public MobilPlasiyerViewModel Plasiyer { get; set; }
        public List<KasaViewModel> MarketKasalar { get; set; } = new();
        public List<KasaViewModel> PlasiyerKasalar { get; set; } = new();
        public List<KasaViewModel> TransferKasalar { get; set; } = new();
        public List<DovizKuruViewModel> DovizKurlari { get; set; } = new();
    }

    public class MobilPlasiyerViewModel
    {
        public int PlasiyerId { get; set; }
        public string PlasiyerKodu { get; set; }
        public string PlasiyerAdi { get; set; }
    }

    public class MobilBendekiKasalarResponse
    {
        public MobilPlasiyerViewModel Plasiyer { get; set; }
        public List<KasaViewModel> Kasalar { get; set; } = new();
        public List<DovizKuruViewModel> DovizKurlari { get; set; } = new();
    }
}
