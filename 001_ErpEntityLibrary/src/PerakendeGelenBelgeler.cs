using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class PerakendeGelenBelgeler
    {
        [Key]
        public int Id { get; set; }
    }
}
