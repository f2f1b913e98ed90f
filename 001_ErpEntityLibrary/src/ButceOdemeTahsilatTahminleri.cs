/*
 * Entity keyed by Id whose other members are all nullable. It holds separate Tahsilat and Odeme
 * amounts, a Turu with text in TuruYazi, and Onaylandi with Onaylayan and OnayTarihi.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ButceOdemeTahsilatTahminleri
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public bool? Onaylandi { get; set; }
        public DateTime? Tarih { get; set; }
        public int? Turu { get; set; }
        public string TuruYazi { get; set; }
        public decimal? Tahsilat { get; set; }
        public decimal? Odeme { get; set; }
        public string Aciklama { get; set; }
        public short? ButceBaglanti { get; set; }
        public string Onaylayan { get; set; }
        public DateTime? OnayTarihi { get; set; }
    }
}
