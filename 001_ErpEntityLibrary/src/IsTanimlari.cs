/*
 * Entity row keyed by Id; a new instance has Faturalandi false and FaturaId 0 until they are
 * assigned.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class IsTanimlari
    {
        [Key]
        public int Id { get; set; }
        public bool Faturalandi { get; set; }
        public int FaturaId { get; set; }
    }
}
