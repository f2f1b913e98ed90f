/*
 * A keyed row that attaches a byte array img1 to a required ProjeId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ProjeResimleri
    {
        [Key]
        public int ID { get; set; }
        public int ProjeId { get; set; }
        public byte[] img1 { get; set; }
    }
}
