/*
 * Data holder for one detail line that points to its parent through the nullable SozlesmeId; every
 * field except Id is nullable.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class SatisSozlesmeDetaylari
    {
        [Key]
        public int Id { get; set; }
        public int? SozlesmeId { get; set; }
        public bool? Faturalandi { get; set; }
        public int? MalzemeId { get; set; }
        public decimal? Miktar { get; set; }
        public decimal? Tutar { get; set; }
        /// <summary>
        /// The Doviz fields sit beside Tutar with no computed link between them, so callers do any
        /// currency conversion.
        /// </summary>
        public decimal? DovizKuru { get; set; }
        public int? DovizTuru { get; set; }
        public decimal? DovizliTutar { get; set; }
        public decimal? DovizliFiyat { get; set; }
    }
}
