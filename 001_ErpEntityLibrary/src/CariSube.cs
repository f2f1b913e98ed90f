/*
 * Entity keyed by CariSubeId holding Adi, Adres, Il, Ilce and EfaturaPkEtiketi, each a string that
 * may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class CariSube
    {
        [Key]
        public int CariSubeId { get; set; }
        public string Adi { get; set; }
        public string Adres { get; set; }
        public string Ilce { get; set; }
        public string Il { get; set; }
        public string EfaturaPkEtiketi { get; set; }
    }
}
