/*
 * A keyed row with a date, a VardiyaId, an integer Durumu alongside a separate string DurumYazi,
 * and an Aciklama note.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PersonelCalismaMain
    {
        [Key]
        public int Id { get; set; }
        public DateTime Tarih { get; set; }
        public int VardiyaId { get; set; }
        public int Durumu { get; set; }
        public string DurumYazi { get; set; }
        public string Aciklama { get; set; }
    }
}
