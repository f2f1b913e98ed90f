/*
 * A keyed row whose only other value is the non-nullable integer reference IlgiliFisId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MuhasebeEnflasyonDuzeltmeTakibi
    {
        [Key]
        public int ID { get; set; }
        public int IlgiliFisId { get; set; }
    }
}
