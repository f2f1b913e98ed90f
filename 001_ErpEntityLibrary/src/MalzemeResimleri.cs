/*
 * Image row keyed by ID for a MalzemeId, holding img1 as raw bytes and img2 as a string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeResimleri
    {
        [Key]
        public int ID { get; set; }
        public int MalzemeId { get; set; }
        public byte[] img1 { get; set; }
        public string img2 { get; set; }
    }
}
