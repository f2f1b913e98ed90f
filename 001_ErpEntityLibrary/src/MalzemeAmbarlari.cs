/*
 * Warehouse row keyed by ID with code, name, five Ozelkod strings and a three-state
 * BozukUrunAmbari flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeAmbarlari
    {
        [Key]
        public int ID { get; set; }
        /// <summary>
        /// RehberSira is a non-nullable int, so an unset warehouse sorts with value 0.
        /// </summary>
        public int RehberSira { get; set; }
        public string SirketKodu { get; set; }
        public string AmbarKodu { get; set; }
        public string Ozelkod3 { get; set; }
        public string Adi { get; set; }
        public bool? BozukUrunAmbari { get; set; }
        public string Ozelkod1 { get; set; }
        public string Ozelkod2 { get; set; }
        public string Ozelkod4 { get; set; }
        public string Ozelkod5 { get; set; }
    }
}
