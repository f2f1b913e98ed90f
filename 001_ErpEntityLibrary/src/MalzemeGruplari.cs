/*
 * Row keyed by a long ID with company, group code, name, code and a nullable int MalzemeGrupId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeGruplari
    {
        [Key]
        public long ID { get; set; }
        public string SirketKodu { get; set; }
        public string GrupKodu { get; set; }
        public string Adi { get; set; }
        public int? MalzemeGrupId { get; set; }
        public string Kodu { get; set; }
    }
}
