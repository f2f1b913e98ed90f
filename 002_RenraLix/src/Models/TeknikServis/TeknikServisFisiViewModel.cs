/*
 * Read model for one service slip with names resolved. Staff, customer and material appear both as
 * ids and as display names, and status and service type appear both as codes and as text. Three
 * child lists carry used materials, base64 images and documents, so a single object holds the slip
 * together with all its attachments.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.TeknikServis
{
    public class TeknikServisFisiViewModel
    {
        public int Id { get; set; }
        public string FisNo { get; set; }
        public string ServiseAlan { get; set; }
        public string Teknisyen { get; set; }
        public int TeknisyenId { get; set; }
        /// <summary>
        /// MobilKullaniciId is nullable here, though the request sends a plain int, so a slip with
        /// no mobile user reads back as null.
        /// </summary>
        public int? MobilKullaniciId { get; set; }
        public int ServiseAlanId { get; set; }

        // Cari bilgileri
        public string CariAdi { get; set; }
        public int CariId { get; set; }
        public string CariKodu { get; set; }

        /// <summary>
        /// MalzemeAdi and MalzemeId have internal setters, so only code in this assembly can assign
        /// them.
        /// </summary>
        public string MalzemeAdi { get; internal set; }
        public int MalzemeId { get; internal set; }
        public int BakimTsMalzemeId { get; set; }
        public string SeriNo { get; set; }

        public DateTime? Tarih { get; set; }
        /// <summary>
        /// Tur, DurumKodu and ServisTipiKodu are nullable ints here, while the request sends Turu
        /// as an int and both codes as short.
        /// </summary>
        public int? Tur { get; set; }
        public DateTime? TeslimTarihi { get; set; }
        public string Durumu { get; set; }
        public int? DurumKodu { get; set; }
        public string ServisKonusu { get; set; }
        public string ServisTipi { get; set; }
        public int? ServisTipiKodu { get; set; }
        public string Aciklama { get; set; }
        public string ArizaSebebi { get; set; }
        public string ArizaOnarimYapilanIsNotu { get; set; }
        public string KullanimUyarilari { get; set; }

        public List<TeknikServisFisiHarcananMalzemeViewModel> HarcananMalzemeler { get; set; }
        public List<TeknikServisFisiResimViewModel> Resimler { get; set; }
        public List<TeknikServisFisiDokumanViewModel> Dokumanlar { get; set; }
    }

    /// <summary>
    /// Used-material line. Tur is a nullable int, unlike the short Tip in TeknikServisMalzemeDto.
    /// </summary>
    public class TeknikServisFisiHarcananMalzemeViewModel
    {
        public int Id { get; set; }
        public int MalzemeId { get; set; }
        public string MalzemeAdi { get; set; }
        public decimal Miktar { get; set; }
        public decimal BirimFiyat { get; set; }
        public string Aciklama { get; set; }
        public int? Tur { get; set; }
    }

    public class TeknikServisFisiResimViewModel
    {
        public int ID { get; set; }
        public int FisId { get; set; }
        public string ResimBase64 { get; set; }
    }

    public class TeknikServisFisiDokumanViewModel
    {
        public int Id { get; set; }
        public string Aciklama { get; set; }
        public string BelgeBase64 { get; set; }
        public string DosyaAdi { get; set; }
        public string Uzanti { get; set; }
    }
}
