/*
 * A keyed line row with nullable PerakendeBelgeId and MalzemeId references and a nullable decimal
 * AnaMiktar.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PerakendeGelenBelgeDetaylari
    {
        [Key]
        public int ID { get; set; }
        public int? PerakendeBelgeId { get; set; }
        public int? MalzemeId { get; set; }
        public decimal? AnaMiktar { get; set; }
    }
}
