/*
 * Bundles one service slip into a single body: the Cari* customer fields, type and dates, serial
 * and material ids, staff ids, free-text notes, and three child lists for base64 images, consumed
 * materials and documents. Binary content travels as base64 text inside this body, which makes
 * each file about a third larger than its raw bytes.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.TeknikServis
{
    public class PostCreateOrUpdateTeknikServisFisRequest
    {
        // Cari bilgileri
        public bool CariKayitli { get; set; }
        public string CariKodu { get; set; }
        public string CariAdi { get; set; }
        public string CariEmail { get; set; }
        public string CariTel1 { get; set; }
        public string CariTel2 { get; set; }
        public string CariCepTel { get; set; }
        public string CariTcVkNo { get; set; }
        public string CariVergiDaire { get; set; }
        public string CariIl { get; set; }
        public string CariIlce { get; set; }
        public string CariAdres { get; set; }

        public int Turu { get; set; }
        /// <summary>
        /// ServisTipiKodu and DurumKodu are short, so values above 32767 cannot be sent, while Turu
        /// is a full int.
        /// </summary>
        public short ServisTipiKodu { get; set; }
        /// <summary>
        /// Both dates are nullable, so omitted dates arrive as null, while the int ids below
        /// default to 0 when absent.
        /// </summary>
        public DateTime? TeslimTarihi { get; set; }
        public DateTime? Tarih { get; set; }

        public int BakimTSMalzemeId { get; set; }
        public string SeriNo { get; set; }
        /// <summary>
        /// YeniSeriNo is a nullable bool, giving three states: true, false or not supplied.
        /// </summary>
        public bool? YeniSeriNo { get; set; }
        public int MalzemeId { get; set; }

        public int Id { get; set; }
        public string No { get; set; }
        public string Konu { get; set; }
        public string Aciklama { get; set; }
        public short DurumKodu { get; set; }
        public int ServisiAlanPersonelId { get; set; }
        public int TeknisyenId { get; set; }
        public int MobilKullaniciId { get; set; }
        public string ArizaSebebi { get; set; }
        public string ArizaOnarimYapilanIsNotu { get; set; }
        public string KullanimUyarilari { get; set; }

        /// <summary>
        /// Base64 string liste.
        /// </summary>
        public List<string> ResimlerBase64 { get; set; }
        public List<TeknikServisMalzemeDto> HarcananMalzeme { get; set; }
        public List<TeknikServisDokumanDto> Dokumanlar { get; set; }
    }

    /// <summary>
    /// Document attachment holding file content as a base64 string, with the file name and
    /// extension in separate fields.
    /// </summary>
    public class TeknikServisDokumanDto
    {
        public string Aciklama { get; set; }
        public string BelgeBase64 { get; set; }
        public string DosyaAdi { get; set; }
        public string Uzanti { get; set; }
    }

    /// <summary>
    /// Material line with a decimal quantity and price and a short Tip code.
    /// </summary>
    public class TeknikServisMalzemeDto
    {
        public int MalzemeId { get; set; }
        public decimal Miktar { get; set; }
        public decimal Fiyat { get; set; }
        public string Aciklama { get; set; }
        public short Tip { get; set; }
    }
}
