/*
 * A keyed row whose only other value is the string AdisyonYazicisi.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantParametreleri
    {
        [Key]
        public int ID { get; set; }
        public string AdisyonYazicisi { get; set; }
    }
}
