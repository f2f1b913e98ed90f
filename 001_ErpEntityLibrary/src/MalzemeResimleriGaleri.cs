/*
 * Gallery image row keyed by ID with a nullable MalzemeId and image bytes in img1.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeResimleriGaleri
    {
        [Key]
        public int ID { get; set; }
        public int? MalzemeId { get; set; }
        public byte[] img1 { get; set; }
    }
}
