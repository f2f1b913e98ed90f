/*
 * A keyed row with a company code, Kodu, Adi, a nullable integer Durumu, a free-text note, several
 * Insaat location strings, and nullable start and end dates.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class ProjeKodlari
    {
        [Key]
        public int Id { get; set; }
        public int? Durumu { get; set; }
        public string SirketKodu { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string DetayliTextNote { get; set; }
        public string InsaatMahalle { get; set; }
        public string InsaatSirket { get; set; }
        public string InsaatSehir { get; set; }
        public string InsaatIlce { get; set; }
        public string InsaatAda { get; set; }
        public string InsaatUlke { get; set; }
        /// <summary>
        /// Both dates are nullable, so BitirmeTarihi - BaslamaTarihi yields a null TimeSpan?
        /// whenever either one is missing.
        /// </summary>
        public DateTime? BaslamaTarihi { get; set; }
        public DateTime? BitirmeTarihi { get; set; }
    }
}
