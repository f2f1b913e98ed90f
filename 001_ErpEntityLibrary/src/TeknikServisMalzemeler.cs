/*
 * Holds one row keyed by Id. InvoiceController's edit helper finds such a row by Id and removes it
 * from erp.TeknikServisMalzemeler, unless some TeknikServisFisi row points at it through
 * BakimTsMalzemeId. Most fields are nullable strings. Only Id, CariId and Durumu are non-nullable
 * ints, so an unset CariId or Durumu is stored as 0.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TeknikServisMalzemeler
    {
        [Key]
        public int Id { get; set; }
        public int? MalzemeId { get; set; }
        public string SirketKodu { get; set; }
        /// <summary>
        /// Aktif is a nullable bool, so a row can hold null as well as true or false, and a plain
        /// == true check treats null as not true.
        /// </summary>
        public bool? Aktif { get; set; }
        public string SeriNo { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public int CariId { get; set; }
        public int Durumu { get; set; }
        public string Aciklama { get; set; }
        public DateTime? Tarih { get; set; }
        public string SeriNo2 { get; set; }
        public string SeriNo3 { get; set; }
        public string Model { get; set; }
        public string ModelYili { get; set; }
        public string Tipi1 { get; set; }
        public string Tipi2 { get; set; }
        public string Tipi3 { get; set; }
        public string Tipi4 { get; set; }
        public string Tipi5 { get; set; }
        public string Tipi6 { get; set; }
        public string Tipi7 { get; set; }
        public string Ozellik1 { get; set; }
        public string Ozellik2 { get; set; }
        public string Ozellik3 { get; set; }
        public string Ozellik4 { get; set; }
        public string Ozellik5 { get; set; }
        public string Ozellik6 { get; set; }
        public string Ozellik7 { get; set; }
        public string Ozellik8 { get; set; }
        public string Ozellik9 { get; set; }
        public string Marka { get; set; }
        public string SaseNo { get; set; }
    }
}
