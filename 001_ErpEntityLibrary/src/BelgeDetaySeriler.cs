using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BelgeDetaySeriler
    {
        [Key]
        public int ID { get; set; }
        public string SirketKodu { get; set; }
        public string AmbarKodu { get; set; }
        public int? MalzemeId { get; set; }
        public int? MalzemeSeriId { get; set; }
        public int BelgeId { get; set; }
        public int? BelgeDetayId { get; set; }
        public int KalemSira { get; set; }
        public string GuidTemp { get; set; }
        public decimal GirisCikisKodu { get; set; }
        public int Turu { get; set; }
    }
}
