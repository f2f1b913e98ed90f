/*
 * Keyed record of auto-properties with no behaviour. It carries source document references, user
 * and approver fields, requested and approved amounts, and status and message strings.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class IadeTalepOnaylari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public string KaynakModul { get; set; }
        public string AmbarKodu { get; set; }
        public string MarketCariKodu { get; set; }
        public string CariKodu { get; set; }
        public int? CariId { get; set; }
        public string PlasiyerKodu { get; set; }
        public string KasaKodu { get; set; }
        public string KullaniciKodu { get; set; }
        public string KullaniciAdi { get; set; }
        public string KaynakFisNo { get; set; }
        public string KaynakBelgeNo { get; set; }
        public DateTime? KaynakBelgeTarihi { get; set; }
        public decimal? KaynakBelgeToplami { get; set; }
        /// <summary>
        /// TalepZamani, OnayZamani, RetZamani and KullanildiZamani are each DateTime? and stored
        /// independently, so any combination of them may be set.
        /// </summary>
        public DateTime? TalepZamani { get; set; }
        public DateTime? OnayZamani { get; set; }
        public DateTime? RetZamani { get; set; }
        public DateTime? KullanildiZamani { get; set; }
        /// <summary>
        /// Durum is a plain string, so this class does not limit which values it holds.
        /// </summary>
        public string Durum { get; set; }
        public string OnayKodu { get; set; }
        public string IadeKapsami { get; set; }
        public decimal? TalepEdilenIadeTutari { get; set; }
        public decimal? OnaylananIadeTutari { get; set; }
        public string IadeOdemeTipi { get; set; }
        /// <summary>
        /// NakitIadeTutari and KartIadeTutari are nullable decimals stored separately from
        /// OnaylananIadeTutari. For example, values of 60 and 40 alongside 100 are kept exactly as
        /// given, with no sum check here.
        /// </summary>
        public decimal? NakitIadeTutari { get; set; }
        public decimal? KartIadeTutari { get; set; }
        public string TalepNedeni { get; set; }
        public string IadeDetayMesaji { get; set; }
        public string RetMesaji { get; set; }
        public string OnaylayanKodu { get; set; }
        public string OnaylayanAdi { get; set; }
        public string IadeFisNo { get; set; }
        public string HataMesaji { get; set; }
    }
}
