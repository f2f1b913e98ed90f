/*
 * A keyed row with a byte array Report, integer Modul and Tur values, a string Adi and a nullable
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ReportsLayout
    {
        [Key]
        public int ID { get; set; }
        public byte[] Report { get; set; }
        public int Modul { get; set; }
        public int Tur { get; set; }
        public string Adi { get; set; }
        public bool? EmailStandartDesing { get; set; }
    }
}
