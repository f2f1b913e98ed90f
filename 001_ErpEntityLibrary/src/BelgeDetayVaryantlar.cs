/*
 * Entity keyed by ID that pairs a nullable BelgeDetayId with a nullable MalzemeId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BelgeDetayVaryantlar
    {
        [Key]
        public int ID { get; set; }
        public int? BelgeDetayId { get; set; }
        public int? MalzemeId { get; set; }
    }
}
