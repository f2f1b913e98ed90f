/*
 * Flat summary row for one mobile collection record, shaped for list display. Nullable dates,
 * total and branch fields let rows with unset columns come through as null instead of a default
 * value.
 */
using System;

namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// db_mobil_tahsilat listesi için özet model.
    /// Mobil saha ekibinin yönetici/kasa onayına gönderdiği tahsilat kaydı.
    /// </summary>
    public class MobilTahsilatViewModel
    {
        public int ID { get; set; }
        public DateTime? Tarih { get; set; }
        public string FisNo { get; set; }
        public string STKod { get; set; }           // Satıcı/temsilci kodu
        public string CariKod { get; set; }
        public string CariAdi { get; set; }
        public decimal? Toplam { get; set; }
        public string Aciklama { get; set; }
        public DateTime? MobilKayitZaman { get; set; }
        public DateTime? AktarimZaman { get; set; }

        /// <summary>
        /// Durumu is non-nullable, so an unset status reads as 0. DurumText carries its display
        /// text separately.
        /// </summary>
        public int Durumu { get; set; }
        public string DurumText { get; set; }

        public int? SubeKodu { get; set; }
        public string MakbuzNo { get; set; }
        public bool? GizliBelge { get; set; }
        public string ProjeKodu { get; set; }
        public string ProjeAdi { get; set; }
    }
}
