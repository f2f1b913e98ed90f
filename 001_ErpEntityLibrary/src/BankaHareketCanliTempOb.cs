/*
 * Entity keyed by ID that pairs an EslenenBankaFisId with an EslenenBankaHareketId under an
 * EslemeTuru. Its Eslendi flag is a plain bool and defaults to false.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class BankaHareketCanliTempOb
    {
        [Key]
        public int ID { get; set; }
        public int EslenenBankaFisId { get; set; }
        public int EslemeTuru { get; set; }
        public bool Eslendi { get; set; }
        public int EslenenBankaHareketId { get; set; }
    }
}
