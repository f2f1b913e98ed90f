/*
 * A keyed row whose only other value is the string Kod.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MuhasebeHesapPlani
    {
        [Key]
        public int Id { get; set; }
        public string Kod { get; set; }
    }
}
