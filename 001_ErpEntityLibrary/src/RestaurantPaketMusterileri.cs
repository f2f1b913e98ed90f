/*
 * A keyed row with the strings Adi, Adres, Tel and VergiTcno and a nullable OnlineMusteri flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantPaketMusterileri
    {
        [Key]
        public int Id { get; set; }
        public string Adi { get; set; }
        public string Adres { get; set; }
        public string Tel { get; set; }
        public string VergiTcno { get; set; }
        public bool? OnlineMusteri { get; set; }
    }
}
