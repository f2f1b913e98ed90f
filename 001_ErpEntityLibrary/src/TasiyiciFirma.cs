/*
 * Data holder for one TasiyiciFirma row keyed by Id, with code, name, address, phone and tax text,
 * plus OnTanimliTasiciPersonelKodu.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class TasiyiciFirma
    {
        [Key]
        public int Id { get; set; }
        public string SirketKodu { get; set; }
        /// <summary>
        /// Aktif is bool?, so null is a third state beside true and false.
        /// </summary>
        public bool? Aktif { get; set; }
        public string Kodu { get; set; }
        public string Adres { get; set; }
        public string Adi { get; set; }
        public string CepTel { get; set; }
        public string VergiNo { get; set; }
        public string VergiDaire { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string OnTanimliTasiciPersonelKodu { get; set; }
    }
}
