/*
 * Describes sales budget results in three shapes: a full view with detail lines, a list view, and
 * per-plasiyer details. It also holds a product group report row. The realized amounts are
 * non-nullable, while targets and ratios are nullable.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Butce
{
    public class SatisButcesiViewModel
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string UrunGrup { get; set; }
        public string HedefTur { get; set; }
        /// <summary>
        /// HedefTop is nullable but GerceklesenHedef is not, so a budget with no target still
        /// reports a realized figure of at least 0.
        /// </summary>
        public decimal? HedefTop { get; set; }
        public decimal GerceklesenHedef { get; set; }
        public decimal? GerceklesmeOrani { get; set; }
        public bool? Takipte { get; set; }
        public bool? ListeDisi { get; set; }
        public bool? AnaHedef { get; set; }
        public DateTime? TarihBas { get; set; }
        public DateTime? TarihBit { get; set; }
        public List<SatisButcesiDetayViewModel> Detaylar { get; set; }
    }

    /// <summary>
    /// Has the same twelve properties as SatisButcesiViewModel, without Detaylar, so list results
    /// carry no detail lines.
    /// </summary>
    public class SatisButcesiListeViewModel
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string UrunGrup { get; set; }
        public string HedefTur { get; set; }
        public decimal? HedefTop { get; set; }
        public decimal GerceklesenHedef { get; set; }
        public decimal? GerceklesmeOrani { get; set; }
        public bool? Takipte { get; set; }
        public bool? ListeDisi { get; set; }
        public bool? AnaHedef { get; set; }
        public DateTime? TarihBas { get; set; }
        public DateTime? TarihBit { get; set; }
    }

    /// <summary>
    /// Holds the same Id, PlasiyerId, Hedef and PrimOran as SatisButcesiDetayRequest and adds
    /// PlasiyerAdi plus a realized amount and ratio.
    /// </summary>
    public class SatisButcesiDetayViewModel
    {
        public int Id { get; set; }
        public int PlasiyerId { get; set; }
        public string PlasiyerAdi { get; set; }
        public decimal? Hedef { get; set; }
        public decimal? PrimOran { get; set; }
        public decimal GerceklesenHedef { get; set; }
        public decimal? GerceklesmeOrani { get; set; }
    }

    /// <summary>
    /// Has the same nine properties, with the same types, as CreateOrUpdateUrunGrupRequest.
    /// </summary>
    public class RaporUrunGrupViewModel
    {
        public int Id { get; set; }
        public string GrupAdi { get; set; }
        public string Kriter { get; set; }
        public string GrupTur { get; set; }
        public string TanimlamaTur { get; set; }
        public string Deger1 { get; set; }
        public string Deger2 { get; set; }
        public string Cumle { get; set; }
        public string Aciklama { get; set; }
    }
}
