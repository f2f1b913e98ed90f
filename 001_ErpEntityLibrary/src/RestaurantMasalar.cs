/*
 * A keyed row of four strings, Adi, GrupKodu, No and Renk; because No is text, sorting on it puts
 * "10" before "9".
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantMasalar
    {
        [Key]
        public int Id { get; set; }
        public string Adi { get; set; }
        public string GrupKodu { get; set; }
        public string No { get; set; }
        public string Renk { get; set; }
    }
}
