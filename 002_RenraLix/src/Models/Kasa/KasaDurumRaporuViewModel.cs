/*
 * Flat report row holding an entry's KasaAdi, Tarih, FisNo, FisTuru and two description texts, its
 * Borc, Alacak and YuruyenBakiye amounts, and also the report-wide AcilisBakiyesi, KapanisBakiyesi
 * and the date and filter text.
 */
using System;

namespace RenraLix.Models.Kasa
{
    public class KasaDurumRaporuViewModel
    {
        public string KasaAdi { get; set; }
        public DateTime Tarih { get; set; }
        public string FisNo { get; set; }
        public string FisTuru { get; set; }
        public string Aciklama { get; set; }
        public string EkAciklama { get; set; }

        public decimal Borc { get; set; }
        public decimal Alacak { get; set; }
        public decimal YuruyenBakiye { get; set; }

        /// <summary>
        /// These report-wide fields sit on the row type itself, since no separate header type
        /// exists in this model.
        /// </summary>
        public decimal AcilisBakiyesi { get; set; }
        public decimal KapanisBakiyesi { get; set; }
        public string RaporTarihleri { get; set; }
        public string RaporFiltreleri { get; set; }
    }
}
