/*
 * Keyed record holding a non-nullable HksId, which reads 0 when unset, and an Adi string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class HksUrunCinsleri
    {
        [Key]
        public int ID { get; set; }
        public int HksId { get; set; }
        public string Adi { get; set; }
    }
}
