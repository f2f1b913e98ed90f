/*
 * Holds one row keyed by Id with a string SirketKodu and three nullable ints: AnaMalzemeId,
 * UretimSeriDavranimi and AmbarId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class UrunAgaclari
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        public int? AnaMalzemeId { get; set; }
        public int? UretimSeriDavranimi { get; set; }
        public int? AmbarId { get; set; }
    }
}
