/*
 * Entity with an int Id key, a plain int BelgeId that reads 0 when unset, and a Kapandi flag that
 * may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BankaDbsKayitlari
    {
        [Key]
        public int Id { get; set; }
        public int BelgeId { get; set; }
        public bool? Kapandi { get; set; }
    }
}
