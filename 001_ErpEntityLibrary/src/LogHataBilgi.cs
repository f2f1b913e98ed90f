/*
 * Error-information row keyed by ID storing header, details, the user's id and name, the time and
 * company code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class LogHataBilgi
    {
        [Key]
        public int ID { get; set; }
        public string Details { get; set; }
        public string Header { get; set; }
        public int KullaniciId { get; set; }
        public string KullaniciAdiSoyadi { get; set; }
        public DateTime Tarih { get; set; }
        public string SirketKodu { get; set; }
    }
}
