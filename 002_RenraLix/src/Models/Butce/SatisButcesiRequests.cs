/*
 * Carries a sales budget header with its per-plasiyer detail lines. Each detail line names a
 * PlasiyerId with an optional Hedef and PrimOran.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Butce
{
    public class CreateOrUpdateSatisButcesiRequest
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string UrunGrup { get; set; }
        public string HedefTur { get; set; }
        public bool? Takipte { get; set; }
        public bool? ListeDisi { get; set; }
        public bool? AnaHedef { get; set; }
        public DateTime? TarihBas { get; set; }
        public DateTime? TarihBit { get; set; }
        /// <summary>
        /// Detaylar has no initializer, so it is null unless the sender supplies it.
        /// </summary>
        public List<SatisButcesiDetayRequest> Detaylar { get; set; }
    }

    public class SatisButcesiDetayRequest
    {
        public int Id { get; set; }
        public int PlasiyerId { get; set; }
        public decimal? Hedef { get; set; }
        public decimal? PrimOran { get; set; }
    }
}
