/*
 * Data holder for one ST_TABLO_RAPOR_URUNGRUP row, keyed by an integer Id. Every other field is a
 * string, so values such as deger1 and deger2 have no numeric type and callers must parse them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ST_TABLO_RAPOR_URUNGRUP
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public string grupadi { get; set; }
        public string kriter { get; set; }
        public string gruptur { get; set; }
        public string tanimlamatur { get; set; }
        public string deger1 { get; set; }
        public string deger2 { get; set; }
        public string cumle { get; set; }
        public string aciklama { get; set; }
    }
}
