/*
 * Entity keyed by Id for a ButceTanimlari record with Kodu, Adi, a nullable HarcamaHedefi and an
 * optional Baslangic to Bitis range.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ButceTanimlari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public string Ekleyen { get; set; }
        /// <summary>
        /// EklemeTarihi and DuzenlemeTarihi are plain DateTime, so they read DateTime.MinValue
        /// until set, unlike the nullable Baslangic and Bitis.
        /// </summary>
        public DateTime EklemeTarihi { get; set; }
        public string Duzenleyen { get; set; }
        public DateTime DuzenlemeTarihi { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public bool? Aktif { get; set; }
        public string Aciklama { get; set; }
        public decimal? HarcamaHedefi { get; set; }
        public DateTime? Baslangic { get; set; }
        public DateTime? Bitis { get; set; }
        /// <summary>
        /// TopluTanim, TopluAy and TopluYil are all nullable. The class does not require TopluAy or
        /// TopluYil when the flag is true.
        /// </summary>
        public bool? TopluTanim { get; set; }
        public int? TopluAy { get; set; }
        public int? TopluYil { get; set; }
        public int Subesi { get; set; }
        public int ParaBirimi { get; set; }
        public int Turu { get; set; }
    }
}
