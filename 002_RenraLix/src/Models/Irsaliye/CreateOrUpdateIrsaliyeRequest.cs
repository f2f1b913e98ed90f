/*
 * Input for creating or updating a dispatch note. It covers identity, account, dates and header
 * text, e-dispatch scenario and type codes, carrier firm and staff, sales representative, payment
 * type and item lines.
 */
using RenraLix.Utilities;
using System.Collections.Generic;

namespace RenraLix.Models.Irsaliye
{
    /// <summary>
    /// İrsaliye oluşturma / güncelleme isteği
    /// </summary>
    public class CreateOrUpdateIrsaliyeRequest
    {
        // ── Kimlik ───────────────────────────────────────────
        public int Id { get; set; }
        public string No { get; set; }

        // ── Cari / Tarih / Genel ─────────────────────────────
        public int CariId { get; set; }
        /// <summary>
        /// Dates arrive as strings here, while the read model uses nullable DateTime.
        /// </summary>
        public string Tarih { get; set; }
        public string Vade { get; set; }
        public bool GizliBelge { get; set; }

        public string Aciklama { get; set; }

        public short Turu { get; set; }

        // ── E-İrsaliye (GİB) Alanları ─────────────────────────
        public short EIrsaliyeSenaryo { get; set; }

        public short EIrsaliyeTipi { get; set; }

        // ── Tedarikçi / Taşıyıcı Bilgileri ───────────────────
        public int TasiyiciFirmaId { get; set; }

        /// <summary>
        /// The carrier firm and staff ids are plain ints, so an unset one reads 0, whereas the read
        /// model stores them as nullable.
        /// </summary>
        public int TasiyiciPersonelId { get; set; }

        public int PlasiyerId { get; set; }

        public int OdemeTuru { get; set; }

        // ── Kalemler ──────────────────────────────────────────
        public List<IrsaliyeKalemDto> Detay { get; set; }
    }
}
