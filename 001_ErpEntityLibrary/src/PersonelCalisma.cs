/*
 * A keyed row that links PersonelId, MainId, ProjeId and VardiyaId to a date, with integer
 * EksikCalismaSaat and FazlaCalismaSaat, a TamCalisma flag, and string GirisSaati and CikisSaati.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PersonelCalisma
    {
        [Key]
        public int Id { get; set; }
        public int PersonelId { get; set; }
        public int MainId { get; set; }
        public int ProjeId { get; set; }
        public DateTime Tarih { get; set; }
        public int VardiyaId { get; set; }
        public int EksikCalismaSaat { get; set; }
        public int FazlaCalismaSaat { get; set; }
        public bool TamCalisma { get; set; }
        public string GirisSaati { get; set; }
        public string CikisSaati { get; set; }
        public string Aciklama { get; set; }
    }
}
