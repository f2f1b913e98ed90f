/*
 * Read model for one cash movement. It holds voucher number and date, type, account, debit and
 * credit, local and foreign amounts, project, status, the payment flag, due dates, and audit
 * fields recording who added and edited the entry and when.
 */
using System;

namespace RenraLix.Models.Kasa
{
    public class KasaHareketViewModel
    {
        #region Kasa Fişi

        public int ID { get; set; }
        public string No { get; set; }
        public DateTime? Tarih { get; set; }

        public short? Turu { get; set; }
        public string TurAdi { get; set; }

        public int? CariId { get; set; }
        public string CariKodu { get; set; }
        public string CariAdi { get; set; }

        /// <summary>
        /// Borc and Alacak are nullable, while Tutar and DovizTutar are plain decimals that read 0
        /// when unset.
        /// </summary>
        public decimal? Borc { get; set; }
        public decimal? Alacak { get; set; }
        public decimal Tutar { get; set; }

        public decimal DovizTutar { get; set; }
        public decimal? DovizKuru { get; set; }

        public int DovizTuru { get; set; }
        public string DovizTuruYazi { get; set; }

        public string Aciklama { get; set; }

        public int ProjeId { get; set; }
        public string ProjeAdi { get; set; }

        public string DurumuYazi { get; set; }
        public bool Odeme { get; set; }

        public bool? GizliBelge { get; set; }

        /// <summary>
        /// There are two due-date fields: VadeTarihi is nullable and Vade is not, and each is set
        /// on its own.
        /// </summary>
        public DateTime? VadeTarihi { get; set; }
        public DateTime Vade { get; set; }

        public string EkleyenKullanici { get; set; }
        public DateTime? EklemeZamani { get; set; }

        public string DuzeltenKullanici { get; set; }
        public DateTime? DuzeltmeZamani { get; set; }

        /// <summary>
        /// Has an internal setter, so only this assembly can assign it.
        /// </summary>
        public int? KasaId { get; internal set; }

        #endregion
    }
}
