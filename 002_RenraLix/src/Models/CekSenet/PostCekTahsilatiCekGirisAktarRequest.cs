/*
 * Flat request with the same members as PostCekCikisAktarRequest except Ozelkod and
 * GirisCekSenetId. It has no link to an entry card, and every omitted value type binds to its
 * default.
 */
using System;

namespace RenraLix.Models.CekSenet
{
    public class PostCekTahsilatiCekGirisAktarRequest
    {
        public int BordroId { get; set; }
        public int CariId { get; set; }
        public int PlasiyerId { get; set; }
        public int ProjeId { get; set; }
        public DateTime Tarih { get; set; }
        public string No { get; set; }
        public string BelgeNo { get; set; }
        public string BorcluAdi { get; set; }
        public string BorcluVkno { get; set; }
        public string SeriNo { get; set; }
        public string Banka { get; set; }
        public int BankaId { get; set; }
        public string BankaHesap { get; set; }
        public string BankaIban { get; set; }
        public string OdemeYeri { get; set; }
        public DateTime Vade { get; set; }
        /// <summary>
        /// Tutar, DovizTutar and DovizKuru are independent inputs, and nothing here relates them.
        /// An omitted DovizKuru arrives as 0.
        /// </summary>
        public decimal Tutar { get; set; }
        public decimal DovizTutar { get; set; }
        public int DovizTuru { get; set; }
        public decimal DovizKuru { get; set; }
        public string Aciklama { get; set; }
        public bool GizliBelge { get; set; }
    }
}
