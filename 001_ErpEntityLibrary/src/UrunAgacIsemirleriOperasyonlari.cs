/*
 * Holds one row keyed by Id. Its required value fields are the ints OperasyonId, Durum and
 * PlanlananIstasyonId, four DateTimes and the bool Tamamlandi; UrunAgaciIsEmriId, UrunAgaciId,
 * SiraNo and Baslandi are nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class UrunAgacIsemirleriOperasyonlari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public int? UrunAgaciIsEmriId { get; set; }
        public int? UrunAgaciId { get; set; }
        public int? SiraNo { get; set; }
        public string Fason { get; set; }
        public int OperasyonId { get; set; }
        public int Durum { get; set; }
        public string DurumYazi { get; set; }
        /// <summary>
        /// The DateTime fields are not nullable, so an unset one holds DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime DurumDegismeZamani { get; set; }
        public string DurumDegistiren { get; set; }
        public DateTime BaslamaZamani { get; set; }
        public bool? Baslandi { get; set; }
        public string Baslatan { get; set; }
        public DateTime TamamlanmaZamani { get; set; }
        public bool Tamamlandi { get; set; }
        public string Tamamlayan { get; set; }
        public string Logtxt { get; set; }
        public DateTime PlanlananBaslamaZamani { get; set; }
        public int PlanlananIstasyonId { get; set; }
    }
}
