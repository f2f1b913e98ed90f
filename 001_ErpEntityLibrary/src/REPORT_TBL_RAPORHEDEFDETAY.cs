/*
 * A keyed detail row with a required integer HEDEF_REF, a string ST_KOD, and nullable HEDEF,
 * PRIMID, PRIMDETAYID and PRIMORAN values.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class REPORT_TBL_RAPORHEDEFDETAY
    {
        [Key]
        public int ID { get; set; }
        public int HEDEF_REF { get; set; }
        public string ST_KOD { get; set; }
        public decimal? HEDEF { get; set; }
        public int? PRIMID { get; set; }
        public int? PRIMDETAYID { get; set; }
        public decimal? PRIMORAN { get; set; }
    }
}
