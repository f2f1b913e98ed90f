/*
 * Entity row keyed by ID; IrsaliyedenOlustu is a three-state bool?, while IrsaliyeId defaults to
 * 0.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class KantarTartim
    {
        [Key]
        public int ID { get; set; }
        public bool? IrsaliyedenOlustu { get; set; }
        public int IrsaliyeId { get; set; }
    }
}
