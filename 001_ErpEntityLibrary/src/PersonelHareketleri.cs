/*
 * A keyed row with two short values, Turu and HareketModul, and an integer HareketBelgeId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PersonelHareketleri
    {
        [Key]
        public int ID { get; set; }
        public short Turu { get; set; }
        public int HareketBelgeId { get; set; }
        public short HareketModul { get; set; }
    }
}
