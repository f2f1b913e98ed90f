/*
 * Entity keyed by ID that links a plain int BelgeId and IrsaliyeId, both 0 when unset, with a
 * nullable BelgeDetayId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BelgeDetayDepozito
    {
        [Key]
        public int ID { get; set; }
        public int BelgeId { get; set; }
        public int IrsaliyeId { get; set; }
        public int? BelgeDetayId { get; set; }
    }
}
