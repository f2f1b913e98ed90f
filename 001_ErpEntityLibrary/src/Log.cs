/*
 * Log row keyed by ID with error, information, details and header texts. It also stores the record
 * and user it concerns, module and program numbers, time and company, plus flags for delete,
 * change and add.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class Log
    {
        [Key]
        public int ID { get; set; }
        public string Error { get; set; }
        public string Information { get; set; }
        public string Details { get; set; }
        public string Header { get; set; }
        public int KayitId { get; set; }
        public int KullaniciId { get; set; }
        public string KullaniciAdiSoyadi { get; set; }
        public int ModuleNo { get; set; }
        public int ProgramNo { get; set; }
        public DateTime Tarih { get; set; }
        public string SirketKodu { get; set; }
        /// <summary>
        /// Silme, Degistirme and Ekleme are separate non-nullable bools, so several can be true at
        /// once; nothing here limits a row to one.
        /// </summary>
        public bool Silme { get; set; }
        public bool Degistirme { get; set; }
        public bool Ekleme { get; set; }
    }
}
