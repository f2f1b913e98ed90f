/*
 * Per-material option row keyed by Id, tied to an OzellikSetId and a nullable MalzemeId, with
 * question, choice, property and value texts.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeOzellik
    {
        [Key]
        public int Id { get; set; }
        public int OzellikSetId { get; set; }
        public string OzellikSoru { get; set; }
        public string OzellikSecimi { get; set; }
        /// <summary>
        /// The four ExtraFiyat members are non-nullable decimals, so an unset row reads 0 for each.
        /// </summary>
        public decimal ExtraFiyat { get; set; }
        public decimal ExtraFiyatDovizTuru { get; set; }
        public decimal ExtraFiyatAlim { get; set; }
        public decimal ExtraFiyatAlimDovizTuru { get; set; }
        public int? MalzemeId { get; set; }
        public string Ozellik { get; set; }
        public string OzellikDeger { get; set; }
    }
}
