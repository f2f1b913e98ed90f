/*
 * Serial number row keyed by Id, tied to a non-nullable MalzemeId, with a Taslak flag that
 * defaults to false.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeSeriNumaralari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public int MalzemeId { get; set; }
        public string SeriNo { get; set; }
        public bool Taslak { get; set; }
    }
}
