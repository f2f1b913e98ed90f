/*
 * Entity keyed by Id that ties a MalzemeSeriId to a BelgeId, a BelgeDetayId and a KalemSira.
 * GuidTemp is held as a string rather than a Guid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BelgeDetaySeriler
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public string AmbarKodu { get; set; }
        public int? MalzemeId { get; set; }
        public int? MalzemeSeriId { get; set; }
        public int? BelgeId { get; set; }
        public int? BelgeDetayId { get; set; }
        /// <summary>
        /// KalemSira is the only non-nullable int besides the key, so it reads 0 when not assigned.
        /// </summary>
        public int KalemSira { get; set; }
        public string GuidTemp { get; set; }
        public int? GirisCikisKodu { get; set; }
        public short? Turu { get; set; }
    }
}
