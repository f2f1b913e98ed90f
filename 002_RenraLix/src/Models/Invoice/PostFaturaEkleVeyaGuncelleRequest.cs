/*
 * Carries the header and line items for creating or updating a mobile invoice. It includes the
 * e-invoice scenario and type codes, payment details and references to a returned invoice.
 */
using RenraLix.Utilities;
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Invoice
{
    /// <summary>
    /// Mobil fatura oluşturma / güncelleme isteği.
    /// </summary>
    public class PostFaturaEkleVeyaGuncelleRequest
    {
        /// <summary>
        /// Explicitly starts at 0.
        /// </summary>
        public int BelgeId { get; set; } = 0;
        public int CariId { get; set; }
        public int PlasiyerId { get; set; }
        public int BankaId { get; set; }
        public string No { get; set; }
        public string BelgeNo { get; set; }
        /// <summary>
        /// Tarih and Vade are strings, not DateTime values, so the date format is left to whatever
        /// writes and parses them.
        /// </summary>
        public string Tarih { get; set; }
        public string Vade { get; set; }
        public int OdemeTuru { get; set; }
        public bool GizliBelge { get; set; }

        // E-Fatura alanları
        public short Turu { get; set; }
        public short EFaturaSenaryo { get; set; }
        public short EFaturaTipi { get; set; }

        public string Aciklama { get; set; }
        /// <summary>
        /// Has no initialiser, so it is null unless the caller sends item lines.
        /// </summary>
        public List<FaturaKalemDto> Detay { get; set; }
        public string KdvMuafiyetKodu { get; set; }
        public DateTime? IadeFaturaTarihi { get; set; }
        public string OdemeNotu { get; set; }
        public string OdemeIban { get; set; }
        /// <summary>
        /// Defaults to an empty string, whereas IadeFaturaTarihi defaults to null.
        /// </summary>
        public string IadeFaturaNo { get; set; } = "";
    }
}
