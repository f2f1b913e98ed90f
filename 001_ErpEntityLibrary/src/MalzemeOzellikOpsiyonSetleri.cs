/*
 * Set row keyed by Id with a nullable SetGrupId and a heading string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeOzellikOpsiyonSetleri
    {
        [Key]
        public int Id { get; set; }
        public int? SetGrupId { get; set; }
        public string OzellikBaslik { get; set; }
    }
}
