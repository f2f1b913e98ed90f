/*
 * Data holder for one technical service slip keyed by Id; TeknikServisFisDetaylari and
 * TeknikServisFisGaleriResimleri rows carry a FisId of the same type. Several values are stored
 * twice, as a code and as text, and nothing here keeps each pair consistent.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TeknikServisFisi
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        /// <summary>
        /// DurumKodu (short) and Durumu (string) are set independently, so changing one without the
        /// other leaves them disagreeing.
        /// </summary>
        public short DurumKodu { get; set; }
        public int MobilKullaniciId { get; set; }
        public string Durumu { get; set; }
        public bool? Faturalandi { get; set; }
        public int Tur { get; set; }
        public string Aciklama { get; set; }
        public int? CariId { get; set; }
        /// <summary>
        /// OzelMusteri is a plain bool beside the nullable CariId and the OzelMusteri text fields;
        /// nothing here requires CariId to be null when OzelMusteri is true.
        /// </summary>
        public bool OzelMusteri { get; set; }
        public string OzelMusteriAdiSoyadi { get; set; }
        public string OzelMusteriAdresi { get; set; }
        public string OzelMusteriCepTel { get; set; }
        public string OzelMusteriTel1 { get; set; }
        public string OzelMusteriEposta { get; set; }
        public string ServiseAlan { get; set; }
        public int? ServiseAlanId { get; set; }
        public string ServisKonusu { get; set; }
        public int? BakimTsMalzemeId { get; set; }
        /// <summary>
        /// ServisTipiKodu and ServisTipi form another code and text pair that is set independently.
        /// </summary>
        public short ServisTipiKodu { get; set; }
        public string ServisTipi { get; set; }
        public bool Ucretli { get; set; }
        public bool GarantiKapsami { get; set; }
        public string TeknisyenNot1 { get; set; }
        public string TeknisyenNot2 { get; set; }
        public string TeknisyenNot3 { get; set; }
        public DateTime? Tarih { get; set; }
        public string FisNo { get; set; }
        public DateTime? TeslimTarihi { get; set; }
        /// <summary>
        /// TeknisyenId and Teknisyen, like ServiseAlanId and ServiseAlan, pair a nullable id with a
        /// name string that can drift apart from it.
        /// </summary>
        public int? TeknisyenId { get; set; }
        public string Teknisyen { get; set; }
    }
}
