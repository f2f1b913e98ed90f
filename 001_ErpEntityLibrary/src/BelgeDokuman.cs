/*
 * Entity keyed by ID that carries a plain int BelgeId, which reads 0 when unset.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BelgeDokuman
    {
        [Key]
        public int ID { get; set; }
        public int BelgeId { get; set; }
    }
}
