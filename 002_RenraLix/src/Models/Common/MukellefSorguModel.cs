/*
 * Declares two flat result types. MukellefSorguModel holds a label, its date, its type and a
 * company title. TurmobMukellefSorguViewModel has eleven members, and all of them, status code
 * included, are strings.
 */
using System;

namespace RenraLix.Models.Common
{
    public class MukellefSorguModel
    {
        public string Label { get; set; }
        /// <summary>
        /// An unset LabelDate reads as DateTime.MinValue, not null.
        /// </summary>
        public DateTime LabelDate { get; set; }
        public string LabelType { get; set; }
        public string CompanyTitle { get; set; }
    }

    public class TurmobMukellefSorguViewModel
    {
        public string Adi { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string VergiNo { get; set; }
        public string TcNo { get; set; }
        public string Telefon { get; set; }
        public string SahisAdi { get; set; }
        public string Soyad { get; set; }
        public string Adres { get; set; }
        public string Durum { get; set; }
        public string DurumKodu { get; set; }
    }
}
