/*
 * Carries an expense budget definition to create or update. Every value-type field except Id is
 * nullable, so a request can leave it out.
 */
using System;

namespace RenraLix.Models.Butce
{
    public class CreateOrUpdateGiderButceTanimiRequest
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public bool? Aktif { get; set; }
        public string Aciklama { get; set; }
        public decimal? HarcamaHedefi { get; set; }
        public DateTime? Baslangic { get; set; }
        public DateTime? Bitis { get; set; }
        public bool? TopluTanim { get; set; }
        public int? TopluAy { get; set; }
        public int? TopluYil { get; set; }
    }
}
