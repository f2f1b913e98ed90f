/*
 * Holds one row keyed by ID with three string fields: Email, Sifre and TokenKey.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class WebMusteri
    {
        [Key]
        public int ID { get; set; }
        public string Email { get; set; }
        public string Sifre { get; set; }
        public string TokenKey { get; set; }
    }
}
