/*
 * A keyed row made of a company code, a string Kodu and a string Adi.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PersonelDepertman
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
    }
}
