/*
 * Returns an expense budget definition. It matches CreateOrUpdateGiderButceTanimiRequest field for
 * field and adds a nullable GerceklesmeOrani. It also adds non-nullable GerceklesenHedef, Bakiye,
 * AlinanHizmetMalTutari and VerilenHizmetMalTutari, which read 0 when unset.
 */
using System;

namespace RenraLix.Models.Butce
{
    public class GiderButceTanimiViewModel
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public bool? Aktif { get; set; }
        public string Aciklama { get; set; }
        public decimal? HarcamaHedefi { get; set; }
        public decimal GerceklesenHedef { get; set; }
        public decimal? GerceklesmeOrani { get; set; }
        public decimal Bakiye { get; set; }
        public decimal AlinanHizmetMalTutari { get; set; }
        public decimal VerilenHizmetMalTutari { get; set; }
        public DateTime? Baslangic { get; set; }
        public DateTime? Bitis { get; set; }
        public bool? TopluTanim { get; set; }
        public int? TopluAy { get; set; }
        public int? TopluYil { get; set; }
    }
}
