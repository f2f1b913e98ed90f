/*
 * Plain keyed record. CrmGorusmeId and CariId are non-nullable and read 0 when unset. Tarih may be
 * null, while OlusturmaZamani always has a value, DateTime.MinValue if never set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CrmGorusmeAksiyon
    {
        [Key]
        public int Id { get; set; }
        public int CrmGorusmeId { get; set; }
        public int CariId { get; set; }
        public DateTime? Tarih { get; set; }
        public string AksiyonTipi { get; set; }
        public string Aciklama { get; set; }
        public string Olusturan { get; set; }
        public short? GorusmeMemnuniyeti { get; set; }
        public DateTime OlusturmaZamani { get; set; }
    }
}
